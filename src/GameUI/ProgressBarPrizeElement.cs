/*
 * Prize marker on a progress bar with three state objects. Draw shows one state, optionally writes
 * the reward and toggles the effect. GetState and ResetScale expose and reset the state
 * transforms.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ProgressBarPrizeElement : MonoBehaviour
	{
		public int position;
		public GameObject[] states;
		public int rewardRP;
		public Text reward;
		public GameObject effect;

		public void Draw(int index, int reward = -1, bool animate = true)
		{
			// Only indices 0 to 2 work, because the other two states are found modulo 3. For
			// example, index 1 shows states[1] and hides states[2] and states[0].
			states[index].SetActive(true);
			states[(index + 1) % 3].SetActive(false);
			states[(index + 2) % 3].SetActive(false);

			if (reward != -1)
			{
				this.reward.text = reward.ToString();
			}

			if (effect != null)
			{
				effect.SetActive(animate);
			}
		}

		public RectTransform GetState(int index)
		{
			return states[index].GetComponent<RectTransform>();
		}

		public void ResetScale()
		{
			states[0].GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
			return;
		}

	}

}
