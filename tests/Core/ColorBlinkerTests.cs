/*
 * Checks that a ColorBlinker dims and highlights an Image through its ColorModificator as engine
 * frames run. Blinking builds the picture, sets the private fields that link the modificator and
 * the blinker, and gives both blink modificators. It lets any set-up override them, runs one frame
 * and starts the blink. Each test then runs more frames and reads the picture's red channel.
 */
using Game.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Battle.CombatJobTests;

namespace Tests.Core
{
    // A picture blinking through its colour modificator, on the update queue's frame loop.
    [Collection("Engine")]
    public class ColorBlinkerTests
    {
        // A white picture whose blinker halves it to dim it and doubles it to highlight it, a step
        // each half second, blinking from now on.
        private static Image Blinking(System.Action<ColorBlinker> setUp = null)
        {
            EngineLoop.Reset();
            BeginUpdateQueue();
            var go = new GameObject("picture");
            var picture = go.AddComponent<Image>();
            picture.color = Color.white;
            var modificator = go.AddComponent<ColorModificator>();
            Host.GameHost.Set(modificator, "_components", new Component[] { picture });
            var blinker = go.AddComponent<ColorBlinker>();
            Host.GameHost.Set(blinker, "_colorModificator", modificator);
            Host.GameHost.Set(blinker, "_dimDuration", 0.5f);
            Host.GameHost.Set(blinker, "_highlightDuration", 0.5f);
            // Highlight doubles r, g and b and dim halves them, with alpha kept at 1, so a white
            // picture reads 0.5 while dimmed and 2 while highlighted.
            blinker.SetBlinkModificators(new Color(2f, 2f, 2f, 1f), Color.clear, new Color(0.5f, 0.5f, 0.5f, 1f), Color.clear);
            if (setUp != null)
                setUp(blinker);
            // One frame runs before StartBlinking, so the blink starts only after the
            // modificators, including any override from setUp, have been set.
            EngineLoop.RunFrames(1);
            blinker.StartBlinking(10f);
            return picture;
        }

        [Fact]
        public void AHighlightChangedAloneLeavesTheDimAsItWas()
        {
            var picture = Blinking(blinker => blinker.SetHighlightModificator(new Color(1.5f, 1.5f, 1.5f, 1f), Color.clear));
            EngineLoop.RunFrames(18);
            Assert.Equal(0.5f, picture.color.r, 3);
        }

        [Fact]
        public void TheDimAfterAHighlightHalvesTheOriginalColourAgain()
        {
            var picture = Blinking();
            EngineLoop.RunFrames(33);
            Assert.Equal(2f, picture.color.r, 3);
            EngineLoop.RunFrames(15);
            Assert.Equal(0.5f, picture.color.r, 3);
        }
    }
}
