/*
 * Exposes the floor model held by the linked floor view as a binding source under the name
 * "floor0"; any other name yields null.
 */
using Engine.Bindings;
using mapLib;
using UnityEngine;

namespace Assets.Scripts.mapLib
{
    public class TFloorRef : MonoBehaviour, ISourceProvider
    {
        public TFloorView floor;
        
        public object getSource(string name)
        {
            switch (name)
            {
                case "floor0": return floor.getSource(TFloor.NAME);
            }
            return null;
        }
    }
}
