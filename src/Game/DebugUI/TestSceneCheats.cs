/*
 * Cheats popup that exposes one public BotSpawnerOnEvent field and has no logic.
 */
using UnityEngine;

namespace Game.DebugUI {
  public class TestSceneCheats : BaseCheatsPopup {
    public BotSpawnerOnEvent WalkersTester; 

  }
}
