/*
 * Typewriter effect: Show stores the string and, after the delay, Update writes one more leading
 * character into this object's Text every duration/length seconds. For example, 10 characters over
 * 2 seconds gives one character every 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;


public class AnimationText : MonoBehaviour
{
	private bool _animation;
	private float _currentTime;
	private float _delay;
	private float _deltaTime=1;
	private int _currentSymbol;
	private char[] _allText;
	private Text _text;

	public void Show(string text,float delay, float duration)
	{
		_deltaTime = duration / text.Length;
		_currentTime = 0;
		_delay = delay;
		_animation = true;
		_currentSymbol = 0;
		_allText = new char[text.Length];
		text.CopyTo(0,_allText,0,text.Length);
	}	

	void Update ()
	{
		if (_animation)
		{
			if (_delay > 0)
			{
				_delay -= Time.deltaTime;
			}
			else
			{
					_currentTime += Time.deltaTime;
					if(_currentTime >= _deltaTime)
					{
						_currentTime = 0;
						_currentSymbol++;
						// The full string is already shown when the counter reaches its length, so
						// one more interval passes before the animation stops.
						if(_currentSymbol > _allText.Length)
						{
							_animation = false;
							return;
						}

						if(_text == null)
						{
							_text = GetComponent<Text>();
						}
						_text.text = new string(_allText, 0,_currentSymbol);
					}
			}
		}
	}
}
