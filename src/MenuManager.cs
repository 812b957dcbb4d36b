using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class MenuManager : SingletonMonoBehaviour<MenuManager>
{
    [SerializeField] private Button landscapeMenuButton;
    [SerializeField] private Animator landscapeUpgradePanelAnimator;
    [SerializeField]
    private Button[] landscapeTabButtonArray;
    [SerializeField]
    private RectTransform[] landscapeUpgradePanelArray;

    [SerializeField]
    private Button[] portraitTabButtonArray;
    [FormerlySerializedAs("portraitUpgradePaneAnimatorlArray")] [SerializeField]
    private Animator[] portraitUpgradePanelAnimatorArray;

    private bool isOpen;

    public bool IsOpen => isOpen;

    private int lastOpenIndex;

    public int OpenIndex => lastOpenIndex;

    private void Awake()
    {
        landscapeMenuButton.onClick.AddListener(() =>
        {
            isOpen = true;
            if (SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.UpgradeAldafenMenuButton)
            {
                if (lastOpenIndex == 0)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenUpgradeButton);
                }
                else
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenTabButton);
                }
            }
            else if (SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.CostumeGachaMenuButton)
            {
                if (lastOpenIndex == 4)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaDialogButton);
                }
                else
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaTabButton);
                }
            }
            else if (SingletonMonoBehaviour<TutorialManager>.Instance.Type ==
                     TutorialType.ReincarnationAccessoryGachaMenuButton)
            {
                if (lastOpenIndex == 2)
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType
                        .ReincarnationAccessoryGachaGachaButton);
                }
                else
                {
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaTabButton);
                }
            }

            landscapeUpgradePanelAnimator.gameObject.SetActive(true);
            landscapeTabButtonArray[lastOpenIndex].transform.FindChildComponent<Animator>(
                animator => { animator.SetBool("Enable", true); });
            landscapeUpgradePanelAnimator.SetBool("IsOpen", true);
        });

        for (var i = 0; i < landscapeTabButtonArray.Length; i++)
        {
            var index = i;
            landscapeTabButtonArray[i].onClick.AddListener(() => { TapLandscapeTab(index); });
        }

        for (var i = 0; i < portraitTabButtonArray.Length; i++)
        {
            var index = i;
            portraitTabButtonArray[i].onClick.AddListener(() => { TapPortraitTab(index); });
        }
    }

    public void OnCloseMenu()
    {
        CloseMenu();
    }

    public void CloseMenu()
    {
        isOpen = false;
        switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
        {
            case TutorialType.UpgradeAldafenTabButton:
            case TutorialType.UpgradeAldafenUpgradeButton:
                SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenMenuButton, true);
                break;
            case TutorialType.UpgradeAldafenMenuCloseButton:
                SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.EndUpgradeAldafen);
                break;
            case TutorialType.CostumeGachaTabButton:
            case TutorialType.CostumeGachaDialogButton:
                SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaMenuButton, true);
                break;
            case TutorialType.ReincarnationAccessoryGachaTabButton:
            case TutorialType.ReincarnationAccessoryGachaGachaButton:
                SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaMenuButton, true);
                break;
        }

        if (landscapeUpgradePanelAnimator.gameObject.activeInHierarchy)
        {
            landscapeUpgradePanelAnimator.SetBool("IsOpen", isOpen);
        }
    }

    public void OnClosedMenu()
    {
        landscapeUpgradePanelAnimator.gameObject.SetActive(isOpen);
    }
    private void TapLandscapeTab(int index)
    {
        if (index == 0 && SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.UpgradeAldafenTabButton)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenUpgradeButton);
        }
        else if (index == 4 &&
                 SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.CostumeGachaTabButton)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaDialogButton);
        }
        else if (index == 2 &&
                 SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.ReincarnationAccessoryGachaTabButton)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaGachaButton);
        }
        else
        {
            switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
            {
                case TutorialType.UpgradeAldafenUpgradeButton:
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenTabButton, true);
                    break;
                case TutorialType.CostumeGachaDialogButton:
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaTabButton, true);
                    break;
                case TutorialType.ReincarnationAccessoryGachaGachaButton:
                    SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType
                        .ReincarnationAccessoryGachaTabButton, true);
                    break;
            }
        }

        for (int i = 0; i < landscapeTabButtonArray.Length; i++)
        {
            if (landscapeTabButtonArray[i].gameObject.activeInHierarchy)
            {
                landscapeTabButtonArray[i].transform.FindChildComponent<Animator>(
                    animator => { animator.SetBool("Enable", i == index); });
            }

            landscapeUpgradePanelArray[i].gameObject.SetActive(i == index);
        }

        lastOpenIndex = index;
    }

    private void TapPortraitTab(int index)
    {
        if (!portraitUpgradePanelAnimatorArray[index].gameObject.activeInHierarchy)
        {
            if (index == 0 && SingletonMonoBehaviour<TutorialManager>.Instance.Type.IsUpgradeAldafen())
            {
                switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
                {
                    case TutorialType.UpgradeAldafenMenuButton:
                    case TutorialType.UpgradeAldafenTabButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenUpgradeButton);
                        break;
                }
            }
            else if (index == 4 && SingletonMonoBehaviour<TutorialManager>.Instance.Type.IsCostumeGacha())
            {
                switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
                {
                    case TutorialType.CostumeGachaMenuButton:
                    case TutorialType.CostumeGachaTabButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaDialogButton);
                        break;
                }
            }
            else if (index == 2 && SingletonMonoBehaviour<TutorialManager>.Instance.Type.IsReincarnationAccessoryGacha())
            {
                switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
                {
                    case TutorialType.ReincarnationAccessoryGachaMenuButton:
                    case TutorialType.ReincarnationAccessoryGachaTabButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaGachaButton);
                        break;
                }
            }
            else
            {
                switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
                {
                    case TutorialType.UpgradeAldafenMenuButton:
                    case TutorialType.UpgradeAldafenUpgradeButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenTabButton,
                            true);
                        break;
                    case TutorialType.UpgradeAldafenMenuCloseButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.EndUpgradeAldafen);
                        break;
                    case TutorialType.CostumeGachaMenuButton:
                    case TutorialType.CostumeGachaDialogButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaTabButton, true);
                        break;
                    case TutorialType.ReincarnationAccessoryGachaMenuButton:
                    case TutorialType.ReincarnationAccessoryGachaGachaButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaTabButton, true);
                        break;
                }
            }

            isOpen = true;
            #if !UNITY_IOS
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_01_button_touch", 0, 1f, 1f);
            #endif
            for (var i = 0; i < portraitTabButtonArray.Length; i++)
            {
                if (i == index)
                {
                    portraitUpgradePanelAnimatorArray[i].gameObject.SetActive(true);
                    portraitUpgradePanelAnimatorArray[i].SetBool("IsOpen", true);

                    portraitTabButtonArray[i].transform.FindChildComponent<Animator>(
                        animator => { animator.SetBool("Enable", true); });
                }
                else
                {
                    if (portraitUpgradePanelAnimatorArray[i].gameObject.activeInHierarchy)
                    {
                        portraitUpgradePanelAnimatorArray[i].SetBool("IsOpen", false);
                    }

                    portraitTabButtonArray[i].transform.FindChildComponent<Animator>(
                        animator => { animator.SetBool("Enable", false); });
                }
            }
        }
        else
        {
            isOpen = false;
            if (index == 0 && SingletonMonoBehaviour<TutorialManager>.Instance.Type.IsUpgradeAldafen())
            {
                switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
                {
                    case TutorialType.UpgradeAldafenUpgradeButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenMenuButton,
                            true);
                        break;
                    case TutorialType.UpgradeAldafenMenuCloseButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.EndUpgradeAldafen);
                        break;
                }
            }
            else if (index == 4 &&
                     SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.CostumeGachaDialogButton)
            {
                SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaMenuButton, true);
            }
            else if (index == 2 &&
                     SingletonMonoBehaviour<TutorialManager>.Instance.Type ==
                     TutorialType.ReincarnationAccessoryGachaGachaButton)
            {
                SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType
                    .ReincarnationAccessoryGachaMenuButton, true);
            }
            else
            {
                switch (SingletonMonoBehaviour<TutorialManager>.Instance.Type)
                {
                    case TutorialType.UpgradeAldafenTabButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenMenuButton,
                            true);
                        break;
                    case TutorialType.CostumeGachaTabButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaMenuButton, true);
                        break;
                    case TutorialType.ReincarnationAccessoryGachaTabButton:
                        SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType
                            .ReincarnationAccessoryGachaMenuButton, true);
                        break;
                }
            }

            #if !UNITY_IOS
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_02_button_touch_cancel", 0, 1f, 1f);
            #endif
            portraitUpgradePanelAnimatorArray[index].SetBool("IsOpen", false);

            portraitTabButtonArray[index].transform.FindChildComponent<Animator>(animator =>
            {
                animator.SetBool("Enable", false);
            });
        }

        lastOpenIndex = index;
    }

    public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
    {
        switch (deviceOrientation)
        {
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                if (isOpen)
                {
                    for (int i = 0; i < portraitTabButtonArray.Length; i++)
                    {
                        if (i == lastOpenIndex)
                        {
                            portraitUpgradePanelAnimatorArray[i].gameObject.SetActive(true);
                            portraitUpgradePanelAnimatorArray[i].SetBool("IsOpen", true);
                            portraitUpgradePanelAnimatorArray[i].SetTrigger("ImmediateShow");
                            portraitTabButtonArray[i].transform.FindChildComponent<Animator>(
                                animator => { animator.SetBool("Enable", true); });
                        }
                        else
                        {
                            portraitUpgradePanelAnimatorArray[i].gameObject.SetActive(false);
                            portraitTabButtonArray[i].transform.FindChildComponent<Animator>(
                                animator => { animator.SetBool("Enable", false); });
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < portraitTabButtonArray.Length; i++)
                    {
                        portraitUpgradePanelAnimatorArray[i].gameObject.SetActive(false);
                    }
                }

                break;
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                landscapeUpgradePanelAnimator.gameObject.SetActive(isOpen);
                if (isOpen)
                {
                    landscapeUpgradePanelAnimator.SetTrigger("ImmediateShow");
                    landscapeUpgradePanelAnimator.SetBool("IsOpen", isOpen);
                }

                TapLandscapeTab(lastOpenIndex);
                break;
        }
    }
}
