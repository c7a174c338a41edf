/*
 * Merges scene roots that share an id. The first LevelRoot to awake with a non-empty id is
 * registered in a static dictionary. A later one with the same id moves all its children under the
 * registered root and destroys its own GameObject. OnDestroy removes the entry only while it still
 * points to this instance, so a destroyed duplicate does not unregister the original.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Level
{
    [AddComponentMenu("Game/Level/Root Level")]
    public class LevelRoot : MonoBehaviour
    {
        #region Fields

        [SerializeField] private string _id;
        /// <summary>
        /// Passed as worldPositionStays when reparenting: true keeps each child's world pose, false
        /// keeps its local transform values.
        /// </summary>
        [SerializeField] private bool _keepWorldTransformation;

        static private Dictionary<string, LevelRoot> _levelRoots;

        #endregion


        #region Unity

        protected void Awake()
        {
            if (string.IsNullOrEmpty(_id))
            {
                return;
            }

            if (_levelRoots == null)
            {
                _levelRoots = new Dictionary<string, LevelRoot>();
            }
            else
            {
                LevelRoot previousLevelRoot;
                if (_levelRoots.TryGetValue(_id, out previousLevelRoot))
                {
                    var previousTransform = previousLevelRoot.transform;
                    var thisTransform = gameObject.transform;

                    // Always takes child 0, because reparenting removes that child from this
                    // transform and lowers childCount until it reaches zero.
                    while( 0 < thisTransform.childCount )
                    {
                        thisTransform.GetChild(0).SetParent(previousTransform, _keepWorldTransformation);
                    }

                    Destroy(gameObject);
                    return;
                }
            }

            _levelRoots.Add(_id, this);
        }

        protected void OnDestroy()
        {
            LevelRoot levelRoot;
            // The reference check stops a duplicate from removing the original root's entry under
            // the same id.
            if (_levelRoots != null && _levelRoots.TryGetValue(_id, out levelRoot) && ReferenceEquals(levelRoot, this))
            {
                _levelRoots.Remove(_id);
            }
        } 

        #endregion

    }

} // namespace Game.Level
