/*
 * Loads the scene named in standartLevelName through the level controller as soon as this
 * component starts, tagged "first_load_ui".
 */
using Game.Core;
using UnityEngine;

public class FirstLoadingUI : MonoBehaviour
{
  public string standartLevelName;

  private void Start()
  {
    LoadAppropriateLevel();
  }

  private void LoadAppropriateLevel()
  {
    ApplicationContext.LevelController.LoadScene(standartLevelName, -1, null, "first_load_ui");
  }
}
