/*
 * Fills one reward row: SetInfoToLine writes a name and three floats into four assigned TextMesh
 * labels, converting each number with the default float.ToString, so the current culture decides
 * the decimal separator.
 */
using UnityEngine;

public class BattleRewardUILine : MonoBehaviour
{
	public TextMesh actionTextName;

	public TextMesh actionTextValue;

	public TextMesh actionTextMoneyReward;

	public TextMesh actionTextXPReward;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetInfoToLine(string name, float value, float money, float XP)
	{
		this.actionTextName.text = name;
		this.actionTextValue.text = value.ToString();
		this.actionTextMoneyReward.text = money.ToString();
		this.actionTextXPReward.text = XP.ToString();
	}
}
