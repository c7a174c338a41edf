/*
 * Drives the laboratory screen: when shown, it subscribes to laboratory update mail and requests
 * the lab state. Each successful request or update message calls OnDrawLab, which lays out the six
 * common slots and the premium slot and animates the experience bar from the previous state to the
 * current one. The bar animation runs as coroutines that step the fill once per frame and pop
 * checkpoint prizes as marks are crossed. On a level change the bar fills to the end; LevelReset
 * then drains it, and LabUpgrade restarts it in the new level. Request holders are kept in fields
 * and released on hide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Message;
using BattleMechs.Client;
using Game.Core;
using Game.Mail;
using System;
using Game.Localization;
using System.Collections.Generic;

namespace GameUI
{
    public class LaboratoryResearchUIScreenPart : BaseUIScreenPart, IMailSubscriber<LaboratoryUpdatedMailMessage>
    {
        private const string sourceForAnalytics = "laboratory_screen";
        private const string coversionReason = "research_taken";
        /// <summary>
        /// Number of common research slots. commonElements must hold at least this many, and
        /// OnDrawLab clamps the server's slot count to it.
        /// </summary>
        private const int maxResearches = 6;

        public CommonResearchElement[] commonElements;
        public CommonResearchElement[] premiumElements;

        public Image progressBarImage;
        public Text progressBarPercent;
        public Text labLevelText;
        public Text labLevelPrev;
        public Text labLevelNext;
        /// <summary>
        /// Bar fractions of the four checkpoints, matched to barElements by index. The first three
        /// pop while the bar fills; the last, 0.99, pops only on a level-up.
        /// </summary>
        private float[] marks = new float[] { 0.25f, 0.5f, 0.75f, 0.99f };

        public bool dataReceived = true;
        /// <summary>
        /// Set by FadeReady and read later by OnAbsorbResearch and FlyAbsorb, so FadeReady must run
        /// before either of them.
        /// </summary>
        private int lastAbsorbedResearch = 0;
        private int lastResearchPoints = 0;
        private Image lastAbsorbedImage;


        /// <summary>
        /// Set when OnDrawLab sees a level change. LevelReset drains the bar only while it is set,
        /// and LabUpgrade clears it.
        /// </summary>
        private bool isLevelUp = false;
        /// <summary>
        /// True when the previous state had more finished researches than the current one; every
        /// slot draw receives it.
        /// </summary>
        private bool isShifted = false;
        /// <summary>
        /// -1 means no crit. OnDrawLab maps a server value of 0 to -1, and FillProgressBar shows
        /// crit text only when this value is positive.
        /// </summary>
        private double critMultiplier = -1.0;

        [Header("Animation Params")]
        public float minScale = 0.2f;
        public float maxScale = 1.4f;
        public float critTextOffset = 22.0f;
        public float progressFillSpeed = 0.02f;
        public float progressFillBackSpeed = 0.04f;
        public float percReady = 0.5f;
        public float fadeReady = 0.08f;
        public float percPrize = 0.75f;
        public float prizeScaleSpeed = 0.015f;
        public int critFontSize = 32;

        public ProgressBarPrizeElement[] barElements;

        public GameObject flyoutText;
        public GameObject flyMoney;
        public MultiEffect effects;
        public GameObject labUpgrade;
        public GameObject critEffect;
        public GameObject currentLvlMax;
        public GameObject nextLvlMax;

        /// <summary>
        /// Destination of the money that flies out of absorbed research and taken prizes.
        /// </summary>
        public RectTransform test;

        private Holder _listHolder;

        /// <summary>
        /// Holders of pending service requests, released in OnHideActions.
        /// </summary>
        private Holder _absorbHolder;
        private Holder _addSimpleHolder;
        private Holder _addPremiumHolder;
        private Holder _addBoostHolder;

        private static string GetErrorInfoCaption()
        {
            return Localization.GetText("Error", true);
        }

        protected override void OnShowActions()
        {
            base.OnShowActions();
            // Pairs with the unsubscribe in OnHideActions; while subscribed, each
            // LaboratoryUpdatedMailMessage redraws the screen through MailReceived.
            MailMessenger.Subscribe<LaboratoryUpdatedMailMessage>(this);
            RefreshLabState();
        }

        protected override void OnHideActions()
        {
            MailMessenger.Unsubscribe<LaboratoryUpdatedMailMessage>(this);

            Holder.SafeRelease(ref _listHolder);

            Holder.SafeRelease(ref _addPremiumHolder);
            Holder.SafeRelease(ref _addBoostHolder);
            Holder.SafeRelease(ref _addSimpleHolder);
            Holder.SafeRelease(ref _absorbHolder);

            base.OnHideActions();
        }

        public void RefreshLabState()
        {
            // The holder is kept so OnHideActions can release it. Success redraws from the
            // service's state; failure shows a localized error popup with the failure details.
            _listHolder = MenuContext.LaboratoryService.List(r =>
                {
                    OnDrawLab();
                },
                (status, code, message) =>
                {
                    ErrorPopup.Create(GetErrorInfoCaption(),
                        string.Format(Localization.GetText("error/hangar_loading", false), RestClientUtils.GetFailInfo(status, code, message)));
                });
        }

        public void LevelReset()
        {
            // At max level only the max marker is shown. Otherwise the bar is drained only after
            // OnDrawLab has flagged a level-up, and FillBack ends by calling LabUpgrade.
            if (MenuContext.LaboratoryService.laboratoryState.level >= MenuContext.LaboratoryService.laboratoryState.maxLabLevel)
            {
                currentLvlMax.SetActive(true);
            }
            else
            {
                if (isLevelUp)
                {
                    StartCoroutine(FillBack(1.0f, 0.0f, progressFillBackSpeed));
                }
            }
        }

        public void UnlockSlot(int index)
        {
            commonElements[index].Activate((int)commonElements[index].state);
        }

        public void ResetReadyResearches()
        {
            for (int i = 0; i < maxResearches; i++)
            {
                commonElements[i].ResetReady(false);
            }
            // The premium slot passes true where the common slots pass false.
            premiumElements[0].ResetReady(true);
        }

        public void ReceiveExp(int amount, bool isFly = false)
        {
            // Fraction of the previous level already earned. Example: levelStart 100, nextLevel
            // 300 and labScores 200 give 100/200 = 0.5, so the checkpoints at 0.25 and 0.5 are
            // drawn as taken.
            float percSections = (float)(MenuContext.LaboratoryService.prevLaboratoryState.labScores - MenuContext.LaboratoryService.prevLaboratoryState.levelStart) / (float)(MenuContext.LaboratoryService.prevLaboratoryState.nextLevel - MenuContext.LaboratoryService.prevLaboratoryState.levelStart);
            // Only the first three marks are checked here; the last one is reached only through a
            // level-up.
            for (int i = 0; i < marks.Length - 1; i++)
            {
                if (percSections >= marks[i])
                {
                    barElements[i].Draw((int)(BarStates.Taken), -1, false);
                }
            }
            // At max level the bar is not animated.
            if (MenuContext.LaboratoryService.laboratoryState.level < MenuContext.LaboratoryService.laboratoryState.maxLabLevel)
            {
                // A rise from level 0 is the first load, so it does not count as a level-up.
                bool isLvl = MenuContext.LaboratoryService.laboratoryState.level > MenuContext.LaboratoryService.prevLaboratoryState.level && MenuContext.LaboratoryService.prevLaboratoryState.level != 0;
                // The bar runs from previous progress to previous progress plus amount, measured
                // within the previous level's span. With the example above and amount 50, this is
                // DrawProgressBar(100, 150, 200).
                DrawProgressBar(MenuContext.LaboratoryService.prevLaboratoryState.labScores - MenuContext.LaboratoryService.prevLaboratoryState.levelStart,
                                MenuContext.LaboratoryService.prevLaboratoryState.labScores - MenuContext.LaboratoryService.prevLaboratoryState.levelStart + amount,
                                MenuContext.LaboratoryService.prevLaboratoryState.nextLevel - MenuContext.LaboratoryService.prevLaboratoryState.levelStart, isFly, isLvl);
            }
        }

        public void FadeReady(int researchId, Text rewardRp, Image rpImage, int index, int researchPoints, int price, Action<int> doneFading)
        {
            lastAbsorbedResearch = researchId;
            lastResearchPoints = researchPoints;
            lastAbsorbedImage = rpImage;
            // For index -1 with a positive price, the player must hold that amount in the second
            // currency of Price. Otherwise doneFading(0) is called at once and nothing animates.
            if (index == -1 && price > 0 && !MenuContext.Wallet.HaveEnoughMoney(new Price(0, price)))
            {
                doneFading(0);
            }
            else
            {
                // Only a real slot index has a ready animation to stop.
                if (index != -1)
                {
                    commonElements[index].DisableReadyAnimation();
                }
                effects.CreateFly(transform, rpImage.transform.position, new Vector3(0, 0, 0), "+" + researchPoints, -1);
                // The fade receives doneFading together with a callback that sends money flying
                // from the absorbed image. The reward text is hidden right away by zeroing its
                // alpha.
                effects.Fade(rpImage.GetComponent<RectTransform>(), fadeReady, 0, 0, 0, "image", percReady, doneFading, () => { FlyAbsorb(0); });
                rewardRp.color = new Color(rewardRp.color.r, rewardRp.color.g, rewardRp.color.b, 0);
            }
        }

        public void FlyAbsorb(int index)
        {
            // Starts from the image stored by the last FadeReady.
            effects.SetAndGo(lastAbsorbedImage.transform.position, test.transform.position, flyMoney, 1, gameObject, percPrize);
        }

        public void OnAddPremium(ResearchInfo research, int softPrice, int hardPrice, int researchPoints)
        {
            _addPremiumHolder = MenuContext.LaboratoryService.AddPremium((int)research.hardPrice, r =>
                {
                    OnDrawLab();
                },
                (status, code, message) =>
                {
                    // Not having enough money opens the bank instead of an error popup,
                    // INVALID_DATA is ignored without a message, and any other failure shows the
                    // popup.
                    if (code == ResponseError.NOT_ENOUGH_MONEY)
                    {
                        MoneyController.ShowBank();
                        return;
                    }
                    if (code == ResponseError.INVALID_DATA)
                        return;
                    
                    ErrorPopup.Create(GetErrorInfoCaption(),
                        string.Format(Localization.GetText("error/hangar_loading", false), RestClientUtils.GetFailInfo(status, code, message)));
                }, sourceForAnalytics);
        }

        public void OnAbsorbResearch()
        {
            // Absorbs the research recorded by the last FadeReady.
            _absorbHolder = MenuContext.LaboratoryService.AbsorbResearch(lastAbsorbedResearch, r =>
                {
                    OnDrawLab();
                },
                (status, code, message) =>
                {
                    ErrorPopup.Create(GetErrorInfoCaption(),
                        string.Format(Localization.GetText("error/hangar_loading", false), RestClientUtils.GetFailInfo(status, code, message)));
                });
        }

        public void OnPrizeTaken(int index)
        {
            // Flies money from the checkpoint to the target, marks the checkpoint taken and
            // restores its scale after the pop.
            effects.SetAndGo(barElements[index].transform.position, test.transform.position, flyMoney, 1, gameObject, percPrize);
            barElements[index].Draw((int)(BarStates.Taken), -1, true);
            barElements[index].ResetScale();
        }

        public void OnBoost(ResearchInfo research, int position, int softPrice, int hardPrice, int researchPoints, bool isWaiting = false)
        {
            // Success redraws the lab; the failure callback has no body.
            _addBoostHolder = MenuContext.LaboratoryService.AddBoost(position, r =>
            {
                OnDrawLab();
            },
                (status, code, message) =>
                {

                }, sourceForAnalytics);
        }

        public void OnAddSimple(ResearchInfo research, int position, int softPrice, int hardPrice = 0, int researchPoints = 0)
        {
            // The AddSimple request is sent from the callback given to the wallet's TryBuy and
            // uses the research's softPrice.
            MenuContext.Wallet.TryBuy(new Price(softPrice, hardPrice, researchPoints), coversionReason, string.Empty, () =>
            {
                _addSimpleHolder = MenuContext.LaboratoryService.AddSimple((int)research.softPrice, r =>
                    {
                        OnDrawLab();
                    },
                (status, code, message) =>
                {
                    ErrorPopup.Create(GetErrorInfoCaption(),
                        string.Format(Localization.GetText("error/hangar_loading", false), RestClientUtils.GetFailInfo(status, code, message)));
                }, sourceForAnalytics);
            });
        }

        public void OnDrawLab()
        {
            // Tells the click disabler that data has arrived.
            ClickDisabler.instance.dataReceived = true;
            Laboratory.Badge = MenuContext.LaboratoryService.laboratoryState.badge;
            DrawLabLevel(MenuContext.LaboratoryService.laboratoryState.level);
            // All four checkpoints start in state 0 with their rewards, then ReceiveExp(0) marks
            // the ones already passed as taken.
            DrawProgressBarPrize(0, 0, 0, 0);
            ReceiveExp(0);
            isShifted = false;
            ResetReadyResearches();

            // A drop in finished researches since the previous state sets isShifted for all slot
            // draws below.
            if (MenuContext.LaboratoryService.prevLaboratoryState.level != 0)
            {
                int prevSum = 0, curSum = 0;
                for (int i = 0; i < MenuContext.LaboratoryService.prevLaboratoryState.researches.Count; i++)
                {
                    if (MenuContext.LaboratoryService.prevLaboratoryState.researches[i].done)
                    {
                        prevSum++;
                    }
                }
                for (int i = 0; i < MenuContext.LaboratoryService.laboratoryState.researches.Count; i++)
                {
                    if (MenuContext.LaboratoryService.laboratoryState.researches[i].done)
                    {
                        curSum++;
                    }
                }
                if (prevSum > curSum)
                {
                    isShifted = true;
                }
            }
            critMultiplier = MenuContext.LaboratoryService.laboratoryState.critMultiplier == 0.0 ? -1.0 : MenuContext.LaboratoryService.laboratoryState.critMultiplier;
            // The bar is shown full, with every checkpoint taken, when the first load already
            // lands at max level or the previous state was at max.
            if (MenuContext.LaboratoryService.prevLaboratoryState.level == 0 && MenuContext.LaboratoryService.laboratoryState.level >= MenuContext.LaboratoryService.laboratoryState.maxLabLevel ||
                MenuContext.LaboratoryService.prevLaboratoryState.level == MenuContext.LaboratoryService.laboratoryState.maxLabLevel)
            {
                progressBarImage.fillAmount = 1.0f;
                progressBarPercent.text = "100 %";
                for (int i = 0; i < marks.Length; i++)
                {
                    barElements[i].Draw((int)(BarStates.Taken), -1, true);
                }
            }
            else if (MenuContext.LaboratoryService.prevLaboratoryState.level == 0)
            {
                // First load: the current state becomes the previous one, so the bar is drawn with
                // no gain and no crit.
                MenuContext.LaboratoryService.prevLaboratoryState = MenuContext.LaboratoryService.laboratoryState;
                ReceiveExp(0);
                critMultiplier = -1.0;
            }
            else if (MenuContext.LaboratoryService.prevLaboratoryState.level != MenuContext.LaboratoryService.laboratoryState.level)
            {
                // Level changed: clicks are locked for 3 seconds and the bar fills to the end of
                // the previous level. A later LevelReset drains it, and LabUpgrade animates the
                // remainder.
                isLevelUp = true;
                ClickDisabler.instance.PriorityLock(3.0f);
                ReceiveExp(MenuContext.LaboratoryService.prevLaboratoryState.nextLevel - MenuContext.LaboratoryService.prevLaboratoryState.labScores);
            }
            else if (MenuContext.LaboratoryService.prevLaboratoryState.level == MenuContext.LaboratoryService.laboratoryState.level)
            {
                // Same level: only the score gained is animated.
                ReceiveExp(MenuContext.LaboratoryService.laboratoryState.labScores - MenuContext.LaboratoryService.prevLaboratoryState.labScores);
            }
            else
            {
                ReceiveExp(0);
            }
            // Layout example: slotsCount 4 and three researches with only the first one done give
            // slot 0 Ready, slot 1 InProgress, slot 2 Waiting, slot 3 Available, and slots 4 and 5
            // Locked.
            int researchCount = MenuContext.LaboratoryService.laboratoryState.researches.Count;
            // The clamp is written back into the shared state itself.
            if (MenuContext.LaboratoryService.laboratoryState.slotsCount > maxResearches)
            {
                MenuContext.LaboratoryService.laboratoryState.slotsCount = maxResearches;
            }
            // researchCount becomes the smaller of the research list length and the slot count.
            if (MenuContext.LaboratoryService.laboratoryState.slotsCount < MenuContext.LaboratoryService.laboratoryState.researches.Count)
            {
                researchCount = MenuContext.LaboratoryService.laboratoryState.slotsCount;
            }
            // Slots beyond the slot count are locked, so slotsLevels needs an entry for each of
            // them.
            for (int i = MenuContext.LaboratoryService.laboratoryState.slotsCount; i < maxResearches; i++)
            {
                commonElements[i].DrawInfo(CommonResearchElement.States.Locked, MenuContext.LaboratoryService.laboratoryState.availableSimpleResearch, isShifted, MenuContext.LaboratoryService.laboratoryState.slotsLevels[i]); 
            }
            // The first free slot offers a new research; any further free slots are drawn as open.
            if (researchCount < MenuContext.LaboratoryService.laboratoryState.slotsCount)
            {
                commonElements[researchCount].DrawInfo(CommonResearchElement.States.Available, MenuContext.LaboratoryService.laboratoryState.availableSimpleResearch, isShifted);
            }
            for (int i = researchCount + 1; i < MenuContext.LaboratoryService.laboratoryState.slotsCount; i++)
            {
                commonElements[i].DrawInfo(CommonResearchElement.States.Open, MenuContext.LaboratoryService.laboratoryState.availableSimpleResearch, isShifted);
            }
            int curSlot = 0;
            // Finished researches are packed into the first slots in list order.
            for (int i = 0; i < researchCount; i++)
            {
                if (MenuContext.LaboratoryService.laboratoryState.researches[i].done)
                {
                    commonElements[curSlot].DrawInfo(CommonResearchElement.States.Ready, MenuContext.LaboratoryService.laboratoryState.researches[i], isShifted);
                    curSlot++;
                }
            }
            if (curSlot < researchCount)
            {
                // The research at index curSlot is drawn in progress and the rest as waiting, so
                // this layout expects finished researches to come first in the list.
                commonElements[curSlot].DrawInfo(CommonResearchElement.States.InProgress, MenuContext.LaboratoryService.laboratoryState.researches[curSlot], isShifted);
            }
            for (int i = curSlot + 1; i < researchCount; i++)
            {
                commonElements[i].DrawInfo(CommonResearchElement.States.Waiting, MenuContext.LaboratoryService.laboratoryState.researches[i], isShifted);
            }

            // The single premium slot always offers the available premium research.
            premiumElements[0].DrawInfo(CommonResearchElement.States.Available, MenuContext.LaboratoryService.laboratoryState.availablePremiumResearch, isShifted);
        }

        private void LabUpgrade()
        {
            labUpgrade.SetActive(true);
            DrawLabLevel(MenuContext.LaboratoryService.laboratoryState.level);
            isLevelUp = false;
            // Moves the previous state to the start of the new level so the bar restarts empty. It
            // then animates the score already earned there with isFly set, which suppresses crit
            // text. Example: levelStart 300, labScores 350 and nextLevel 500 animate from 0 to
            // 0.25.
            MenuContext.LaboratoryService.prevLaboratoryState.level = MenuContext.LaboratoryService.laboratoryState.level;
            MenuContext.LaboratoryService.prevLaboratoryState.levelStart = MenuContext.LaboratoryService.laboratoryState.levelStart;
            MenuContext.LaboratoryService.prevLaboratoryState.labScores = MenuContext.LaboratoryService.laboratoryState.levelStart;
            MenuContext.LaboratoryService.prevLaboratoryState.nextLevel = MenuContext.LaboratoryService.laboratoryState.nextLevel;
            ReceiveExp((MenuContext.LaboratoryService.laboratoryState.labScores - MenuContext.LaboratoryService.laboratoryState.levelStart), true);
        }

        public void DrawLabLevel(int level)
        {
            labLevelText.text = Localization.GetText("workshop.level", false) + " " + level.ToString();
            labLevelPrev.text = level.ToString() + "\n" + Localization.GetText("workshop.level.cut", true);
            labLevelNext.text = (level + 1).ToString() + "\n" + Localization.GetText("workshop.level.cut", true);
            // Max markers are only switched on here. At level max-1 the next-level marker shows;
            // at max the current-level marker shows as well.
            if (MenuContext.LaboratoryService.laboratoryState.maxLabLevel <= level + 1)
            {
                nextLvlMax.SetActive(true);
            }
            if (MenuContext.LaboratoryService.laboratoryState.maxLabLevel <= level)
            {
                currentLvlMax.SetActive(true);
            }
        }

        public void DrawProgressBar(int current, int next, int max, bool isFly, bool isLvlUp)
        {
            float currentPerc = current;
            // A zero span is treated as 1 so there is no division by zero. Example: current 100,
            // next 150 and max 200 animate from 0.5 to 0.75.
            currentPerc /= (max == 0 ? 1 : max);
            float nextPerc = next;
            nextPerc /= (max == 0 ? 1 : max);
            StartCoroutine(FillProgressBar(currentPerc, nextPerc, next - current, progressFillSpeed, isFly, isLvlUp));
        }

        private IEnumerator FillBack(float v0, float v1, float speed)
        {
            // Steps down by speed each frame and redraws each mark passed in the Fill state. From
            // 1.0 at 0.04 this takes about 25 frames, then LabUpgrade runs.
            while (v0 > v1)
            {
                progressBarImage.fillAmount = v0;
                progressBarPercent.text = Math.Round(v0 * 100, 0).ToString() + " %";
                for (int i = 0; i < marks.Length; i++)
                {
                    if (v0 >= marks[i] && v0 - speed < marks[i])
                    {
                        barElements[i].Draw((int)(BarStates.Fill), -1, true);
                    }
                }
                v0 -= speed;
                yield return null;
            }
            progressBarImage.fillAmount = v1;
            progressBarPercent.text = Math.Round(v1 * 100, 0).ToString() + " %";
            LabUpgrade();
            yield break;
        }

        private IEnumerator FillProgressBar(float v0, float v1, int amount, float speed, bool isFly, bool isLvlUp)
        {

            // Crit text and the crit effect appear only when the bar grows, outside a level-up
            // refill (isFly), and with a positive multiplier.
            if (v1 > v0)
            {
                if (!isFly && critMultiplier > 0.0)
                {

                    // The crit text and effect are placed at the starting fill: the left offset
                    // plus v0 times the bar width.
                    float barWidth = progressBarImage.rectTransform.offsetMax.x - progressBarImage.rectTransform.offsetMin.x;
                    float value = v0 * barWidth;
                    effects.CreateFly(progressBarImage.transform, progressBarImage.transform.position, new Vector3(progressBarImage.rectTransform.offsetMin.x + value, critTextOffset, 0.0f), "x" + critMultiplier.ToString(), critFontSize);
                    GameObject crit = Instantiate(critEffect);
                    crit.transform.SetParent(progressBarImage.transform);
                    crit.transform.position = progressBarImage.transform.position;
                    crit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    crit.GetComponent<RectTransform>().localPosition = new Vector3(progressBarImage.rectTransform.offsetMin.x + value, 0.0f, 0.0f);
                }
                if (UISoundsController.instance != null)
                {
                    UISoundsController.instance.PlaySound(UISounds.ResearchProgress);
                }
            }
            while (v0 < v1)
            {
                progressBarImage.fillAmount = v0;
                progressBarPercent.text = Math.Round(v0 * 100, 0).ToString() + " %";
                // A checkpoint pops when this frame's step crosses its mark and the target reaches
                // it; the fourth mark is left to the level-up branch below. Example: from 0.5 to
                // 0.8 at 0.02, only 0.75 is crossed.
                for (int i = 0; i < marks.Length - 1; i++)
                {
                    if (v0 < marks[i] && v0 + speed >= marks[i] && v1 >= marks[i])
                    {
                        if(UISoundsController.instance != null)
                        {
                            UISoundsController.instance.PlaySound(UISounds.ResearchCheckpoint);
                        }
                        // When the pop ends, OnPrizeTaken flies the prize money and marks the
                        // checkpoint taken.
                        effects.Fade(barElements[i].GetState(0), prizeScaleSpeed, maxScale, minScale, i, "rect", 1.0f, ind => { OnPrizeTaken(ind); });
                    }
                }
                v0 += speed;
                yield return null;
            }
            // The last step can overshoot, so the bar snaps to the exact target.
            progressBarImage.fillAmount = v1;
            progressBarPercent.text = Math.Round(v1 * 100, 0).ToString() + " %";
            if (isLvlUp)
            {
                if (UISoundsController.instance != null)
                {
                    UISoundsController.instance.PlaySound(UISounds.ResearchLevelUp);
                }
                effects.Fade(barElements[marks.Length - 1].GetState(0), prizeScaleSpeed, maxScale, minScale, marks.Length - 1, "rect", 1.0f, ind => { OnPrizeTaken(ind); });
            }
            yield break;
        }

        public void DrawProgressBarPrize(int f0, int f1, int f2, int f3)
        {
            // Each checkpoint shows its reward from the state's checkpoints list, or 0 when the
            // list is shorter; barElements must hold four entries.
            barElements[0].Draw(f0, MenuContext.LaboratoryService.laboratoryState.checkpoints.Count > 0 ? MenuContext.LaboratoryService.laboratoryState.checkpoints[0].rpReward : 0, true);
            barElements[1].Draw(f1, MenuContext.LaboratoryService.laboratoryState.checkpoints.Count > 1 ? MenuContext.LaboratoryService.laboratoryState.checkpoints[1].rpReward : 0, true);
            barElements[2].Draw(f2, MenuContext.LaboratoryService.laboratoryState.checkpoints.Count > 2 ? MenuContext.LaboratoryService.laboratoryState.checkpoints[2].rpReward : 0, true);
            barElements[3].Draw(f3, MenuContext.LaboratoryService.laboratoryState.checkpoints.Count > 3 ? MenuContext.LaboratoryService.laboratoryState.checkpoints[3].rpReward : 0, true);
        }

        protected override void OnDestroy()
        {
            progressBarImage = null;
            base.OnDestroy();
        }

        public void OnQuestionClick()
        {
            UniversalPopup.CreateSimple(Localization.GetText("workshop.question.info", false));
        }

        public void MailReceived(LaboratoryUpdatedMailMessage message)
        {
            // Any laboratory update redraws the whole screen from the service state.
            OnDrawLab();
        }
    }
}
