/*
 * Shows a player's free-for-all finishing place, picking the text colour and crown from the place
 * and frag count.
 */
using Solvovel;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
    public class PostCombatFreeForAllCrown : MonoBehaviour
    {
        private const string FirstPlaceLabel = "I";
        [SerializeField] private Text _position;
        [SerializeField] private FreeForAllCrown _winnerCrown;
        [SerializeField] private Color _winnerPlace;
        [SerializeField] private Color _looserPlace;

        public void SetPlace(int place, int frags)
        {
            _position.text = place == 1 ? FirstPlaceLabel : place.ToString();
            // The winner colour needs both a top-three place and at least one frag, so place 2
            // with 0 frags gets the loser colour.
            _position.color = (place <= 3)&&(frags>0) ? _winnerPlace : _looserPlace;
            _winnerCrown.SetPlace(place,frags);
        }

    }
}
