/*
 * Base for form fields that show validation state through three optional widgets: an error text,
 * an error image and a valid image. ShowError, ShowValid and ShowDefault each switch these on or
 * off, skipping any left unassigned. Validate picks ShowValid or ShowError from ValidationRule's
 * result. The text and value accessors are empty hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BaseCustomInputField : MonoBehaviour
{
    public Text ErrorText;
    public Image ValidImage;
    public Image ErrorImage;
    public Func<bool> ValidationRule;

    public event Action OnEndEdit;

    public virtual void ShowError()
    {
        if (ErrorImage != null)
        {
            ErrorImage.enabled = true;
        }
        if (ErrorText != null)
        {
            ErrorText.enabled = true;
        }
        if (ValidImage != null)
        {
            ValidImage.enabled = false;
        }
    }

    /// <summary>
    /// Sets the message first, so the text is enabled already showing the new wording.
    /// </summary>
    public virtual void ShowError(string error)
    {
        if (ErrorText != null)
        {
            ErrorText.text = error;
        }

        ShowError();
    }

    public virtual void ShowDefault()
    {
        if (ErrorImage != null)
        {
            ErrorImage.enabled = false;
        }
        if (ErrorText != null)
        {
            ErrorText.enabled = false;
        }
        if (ValidImage != null)
        {
            ValidImage.enabled = false;
        }
    }

    public virtual void ShowValid()
    {
        if (ErrorImage != null)
        {
            ErrorImage.enabled = false;
        }
        if (ErrorText != null)
        {
            ErrorText.enabled = false;
        }
        if (ValidImage != null)
        {
            ValidImage.enabled = true;
        }
    }

    public virtual bool Validate()
    {
        // Without a rule the field counts as valid and its display is left unchanged.
        if (ValidationRule == null)
        {
            return true;
        }

        var valid = ValidationRule();
        if (valid)
        {
            ShowValid();
        }
        else
        {
            ShowError();
        }

        return valid;
    }

    public virtual void EndEdit()
    {
        // Raised only when there is a subscriber; otherwise EndEdit does nothing.
        if (OnEndEdit != null)
        {
            OnEndEdit();
        }
    }

    public virtual void SetText(string value)
    {
    }

    public virtual void SetValue(string text)
    {
    }

    /// <summary>
    /// The base getters return empty strings and the base setters ignore their input.
    /// </summary>
    public virtual string GetText()
    {
        return String.Empty;
    }

    public virtual string GetValue()
    {
        return String.Empty;
    }
}
