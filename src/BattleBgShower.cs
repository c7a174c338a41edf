/*
 * Shows a captured image of the previous screen as a background that fades out and then destroys
 * itself. Start allocates a screen-sized render texture. When the core game UI is present, Start
 * runs a capture coroutine on the shared coroutine runner, whose callback fires OnInitFinished and
 * then binds the texture and reveals the mesh. Without that UI, OnInitFinished fires at once and
 * the mesh stays hidden. Update lowers the material's _Alpha each frame until it drops below zero.
 */
using System;
using BattleMechs.Client.Api.V1.Arena;
using BattleMechs.Client.Api.V1.Mechs2;
using BattleMechs.Client.Localization;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Utils;
using UnityEngine;
using UnityEngine.UI;

public class BattleBgShower : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer _backImage;

    private RenderTexture _rt;

    private int _alphaPropertyID;

    public Action OnInitFinished;

    [SerializeField]
    private float _maxDeltaTime = 0.1f;

    private void Awake()
    {
        _alphaPropertyID = Shader.PropertyToID("_Alpha");
    }

    private void Start()
    {
        _rt = new RenderTexture(Screen.width, Screen.height, 0);

        _backImage.gameObject.SetActive(false);

        // Keeps the object through scene loads, so the fade can continue after a scene switch.
        DontDestroyOnLoad(this);

        if (MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.IsPresent)
        {
            ApplicationContext.CoroutineRunner.Start(MenuContext.CoreGameUI.UIRoot.FadeInOutController.CaptureScreen(() =>
            {
                if (OnInitFinished != null)
                    OnInitFinished();
                _backImage.material.SetTexture("_MainTex", _rt);

                _backImage.gameObject.SetActive(true);
            }, _rt));
        }
        else
        {
            if (OnInitFinished != null)
                OnInitFinished();
        }
    }

    private void Update()
    {
        float alpha = _backImage.material.GetFloat(_alphaPropertyID);
        // The step is capped, so a long frame cannot end the fade early: with a cap of 0.1, a 0.5
        // s frame still removes only 0.1 alpha.
        alpha -= Mathf.Clamp(Time.deltaTime, 0, _maxDeltaTime);
        _backImage.material.SetFloat(_alphaPropertyID, alpha);
        if (alpha < 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        _rt.Release();
    }
}
