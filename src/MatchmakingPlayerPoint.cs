/*
 * Animates a cloud of up to 20 dots for the number of players found during matchmaking. Show
 * creates the dot pool on first use and stores the wanted count. Update then calls SetPoint at
 * random intervals of 0.2 to 0.8 seconds. SetPoint grows the visible set by at most one dot per
 * tick but shrinks it all at once. It picks which dots change at random, and ChangeState plays
 * their show or hide animation. _countShow and _countHide always sum to the pool size, because
 * each change moves one dot from one counter to the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchmakingPlayerPoint : MonoBehaviour
{
    /// <summary>
    /// One pooled dot: its RectTransform, the Animation and Image found in its children, and
    /// whether it is shown.
    /// </summary>
    public class Point
    {
        public RectTransform transform;
        public Animation anim;
        public Image image;
        public State state;

        public Point(RectTransform setTransform, Animation setAnim, Image setImage, State setState)
        {
            transform = setTransform;
            anim = setAnim;
            image = setImage;
            state = setState;
        }
    }
    public enum State
    {
        hide,
        show
    }

    [SerializeField] private GameObject _prefab;
    [SerializeField] private RectTransform _rotation;

    [SerializeField] private Text _test;

    private int _value;
    private float _currentTime;
    /// <summary>
    /// Seconds until the next SetPoint; it is re-rolled within the min and max after every tick.
    /// </summary>
    private float _deltaTime = 0.4f;
    private const float _deltaTimeMin = 0.2f;
    private const float _deltaTimeMax = 0.8f;

    private Point[] _point;
    private int _countHide;
    private int _countShow;

    private bool _wasInstaniate;
    /// <summary>
    /// Pool size and cap on visible dots; any value above 20 shows 20.
    /// </summary>
    private const int _maxPoint = 20;
    /// <summary>
    /// Most dots that can appear in one tick.
    /// </summary>
    private const int _maxPoindAdd = 1;
    /// <summary>
    /// Range for a dot's distance from the centre in local units; the maximum is half this object's
    /// width, taken when the pool is created.
    /// </summary>
    private const int _minPosition = 20;
    private int _maxPosition;

    private void Instantiate()
    {
        // The pool is created lazily by the first Show or SetPoint, and every dot starts hidden.
        _wasInstaniate = true;

        _point = new Point[_maxPoint];
        for (int i = 0; i < _maxPoint; i ++)
        {
            GameObject _curPoint = Instantiate(_prefab);
            _curPoint.transform.SetParent(gameObject.transform, false);
            _curPoint.transform.localScale = Vector3.one;

            _point[i] = new Point(_curPoint.GetComponent<RectTransform>(),
                _curPoint.GetComponentInChildren<Animation>(), _curPoint.GetComponentInChildren<Image>(), State.hide);
        }

        _countHide = _maxPoint;
        _countShow = 0;

        // For example, a 300-unit-wide rect gives a maximum radius of 150.
        _maxPosition = (int)(((RectTransform)transform).rect.width * 0.5f);
    }

    public void Show(int value)
    {
        if (!_wasInstaniate)
        {
            Instantiate();
        }

        // Only records the target; the dots change on a later timer tick in Update, which does
        // nothing before the pool exists.
        _value = value;
    }

    private void SetPoint(int value)
    {
        if (!_wasInstaniate)
        {
            Instantiate();
        }

        _value = value;
        int needCountPoint = GetCountByValue(value);

        // Growth is limited to one dot per tick: with 5 players and 2 shown, the target becomes 3.
        if (needCountPoint > _countShow)
        {
            if (needCountPoint > _maxPoindAdd + _countShow)
            {
                needCountPoint = _maxPoindAdd + _countShow;
            }

            _test.text =
                string.Format("Players: {0}\nNeed Points: {1}\nCurrent Points: {2}", value, GetCountByValue(value), needCountPoint);

            // When the new dots would use up every hidden one, ChangeState(true) shows all
            // remaining hidden dots instead of picking indices.
            if (needCountPoint - _countShow >= _countHide)
            {
                ChangeState(true);
            }
            else
            {
                int[] index = new int[needCountPoint - _countShow];
                GetIndex(index, State.hide, _countHide);
                ChangeState(true, index);
            }
        }
        else if (needCountPoint < _countShow)
        {
            _test.text =
                string.Format("Players: {0}\nNeed Points: {1}\nCurrent Points: {2}", value, GetCountByValue(value), needCountPoint);
            // Shrinking happens in one step: at 0 every dot hides; otherwise the surplus is chosen
            // at random, so going from 7 shown to 4 hides 3 random dots.
            if (needCountPoint == 0)
            {
                ChangeState(false);
            }
            else
            {
                int[] index = new int[_countShow - needCountPoint];
                GetIndex(index, State.show, _countShow);
                ChangeState(false, index);
            }
        }
    }

    /// <summary>
    /// With no index list, every dot in the opposite state is switched; otherwise only the listed
    /// ones are. Each switch moves one unit between the two counters.
    /// </summary>
    private void ChangeState(bool setShow, int[] index = null)
    {
        if (setShow)
        {
            if (index == null)
            {
                for (int i = 0; i < _maxPoint; i++)
                {
                    if (_point[i].state == State.hide)
                    {
                        // The position is chosen while the dot is still marked hidden, so
                        // ChangePos does not compare it with itself.
                        ChangePos(i);
                        _point[i].anim.Stop();
                        _point[i].anim.Play("MatchmakingPointShow");
                        _point[i].state = State.show;

                        _countHide -= 1;
                        _countShow += 1;
                    }
                }
            }
            else
            {
                for (int i = 0; i < index.Length; i++)
                {
                    ChangePos(index[i]);
                    _point[index[i]].anim.Stop();
                    _point[index[i]].anim.Play("MatchmakingPointShow");
                    _point[index[i]].state = State.show;

                    _countHide -= 1;
                    _countShow += 1;
                }
            }
        }
        else
        {
            if (index == null)
            {
                for (int i = 0; i < _maxPoint; i++)
                {
                    if (_point[i].state == State.show)
                    {
                        _point[i].anim.Stop();
                        _point[i].anim.Play("MatchmakingPointHide");
                        _point[i].state = State.hide;

                        _countShow -= 1;
                        _countHide += 1;
                    }
                }
            }
            else
            {
                for (int i = 0; i < index.Length; i++)
                {
                    _point[index[i]].anim.Stop();
                    _point[index[i]].anim.Play("MatchmakingPointHide");
                    _point[index[i]].state = State.hide;

                    _countShow -= 1;
                    _countHide += 1;
                }
            }
        }
    }

    private void GetIndex(int[] index, State state, int countAllThisState)
    {
        // Collects the indices of dots in the given state, then draws from them without repeats.
        // Each pick takes a random entry among the first count - i, and the last such entry is
        // moved into its place. For example, with [2,5,9] a first pick of 5 leaves [2,9] to choose
        // from.
        int[] mass = new int[countAllThisState];
        int count = 0;

        for (int i = 0; i < _maxPoint; i++)
        {
            if (_point[i].state == state && count < countAllThisState)
            {
                mass[count] = i;
                count++;
            }
        }

        for (int i = 0; i < index.Length; i++)
        {
            if (count - i > 0)
            {
                // Unity's integer Random.Range excludes its upper bound, so iRand stays within the
                // unpicked entries.
                int iRand = UnityEngine.Random.Range(0, count - i);
                index[i] = mass[iRand];
                mass[iRand] = mass[count - i - 1];
            }
        }
    }

    private void ChangePos(int number)
    {
        // Picks a random radius, then a direction from the rotation's z angle with an offset,
        // converted from degrees to radians, so new dots lie along one line from the centre.
        int rand = UnityEngine.Random.Range(_minPosition, _maxPosition);
        float rads = 0.017453292f * (360 - _rotation.rotation.eulerAngles.z - 323);
        _point[number].transform.localPosition = new Vector3(rand * Mathf.Sin(rads), rand * Mathf.Cos(rads), 0);

        // Checks only the first shown dot in the array. If the new spot is within a squared
        // distance of 50 (about 7 units), it re-rolls by calling itself, then returns.
        foreach (Point point in _point)
        {
            if (point.state == State.show)
            {
                if ((point.transform.localPosition.x - _point[number].transform.localPosition.x) *
                    (point.transform.localPosition.x - _point[number].transform.localPosition.x) +
                    (point.transform.localPosition.y - _point[number].transform.localPosition.y) *
                    (point.transform.localPosition.y - _point[number].transform.localPosition.y) < 50)
                {
                    ChangePos(number);
                }

                return;
            }
        }
    }

    /// <summary>
    /// Clamps the player count to the pool size, for example 35 gives 20.
    /// </summary>
    private int GetCountByValue(int value)
    {
        int count = value;

        if (count > _maxPoint)
        {
            count = _maxPoint;
        }

        return count;
    }

    void Update()
    {
        if (_point != null)
        {
            for (int i = 0; i < _maxPoint; i ++)
            {
                // Resizes each animating image to its sprite's native size every frame, so sprite
                // changes keyed in the animation keep their size.
                if (_point[i] != null && _point[i].anim != null && _point[i].image != null && _point[i].anim.isPlaying)
                    _point[i].image.SetNativeSize();
            }

            _currentTime += Time.deltaTime;
            // When the interval passes, the timer resets, a new random interval is drawn and the
            // dots step toward the stored value.
            if (_currentTime > _deltaTime)
            {
                _deltaTime = UnityEngine.Random.Range(_deltaTimeMin, _deltaTimeMax);
                _currentTime = 0;
                SetPoint(_value);
            }
        }
    }

    private void OnDestroy()
    {
        // Drops references so nothing held by this component outlives it.
        _point = null;
        _prefab = null;
        _rotation = null;
        _test = null;
    }
}
