/*
 * Writes a mech's name and level into two text labels, the level formatted by the default integer
 * ToString.
 */
using UnityEngine;
using UnityEngine.UI;

public class MechInfoView : MonoBehaviour
{
    [SerializeField]
    private Text NameText; 
    
    [SerializeField]
    private Text LevelText;

    public void UpdateInfo(string mechName, int mechLevel)
    {
        NameText.text = mechName;
        LevelText.text = mechLevel.ToString();
    }
}
