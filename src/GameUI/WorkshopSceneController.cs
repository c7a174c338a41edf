/*
 * Holds inspector references to the workshop root, 3D mech slot and slot camera; it runs no logic.
 */
using UnityEngine;

namespace GameUI
{
    public class WorkshopSceneController : MonoBehaviour
    {
        public GameObject root;
        public Garage3DSlot mechSlot3D;
        public GarageCamera mechSlotCamera;

        void Start()
        {

        }
    }
}
