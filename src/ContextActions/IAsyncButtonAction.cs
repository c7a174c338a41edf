using System;
using UnityEngine;

namespace ContextActions {
	/// <summary>
	/// Implementation and usage of each variable and method type is described below.
	/// Use it if you need a confirmation dialog. The text of object is taken from the ConfirmText propertie.
	/// </summary>
	public interface IAsyncButtonAction
	{
		/// <summary>
		/// If it's true, the dialog window popup closes after the button is pressed but execute is still called
		/// </summary>
		bool ShouldPopupClose { get; }
		/// <summary>
		/// Decides whether a confirmation dialog showing ConfirmText comes before Execute.
		/// </summary>
		bool IsConfirmable { get; }
		/// <summary>
		/// The text property that is used as confirming dialog window content text. 
		/// </summary>
		string ConfirmText { get; }
		/// <summary>
		/// Execute this function you are openning popup if IsConfirmable = false or after confirming the dialog.
		/// "onSuccess" and "onError" parameter must be called in the end of the logic at first what it gets.
		/// </summary>
		/// <param name="OnSuccess"> callback called when action successfully finished</param>
		/// <param name="OnError"> callback called when action is not successful</param>
		Game.Core.Holder Execute(Action OnSuccess, Action OnError);
	}
}
