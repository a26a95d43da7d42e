/*
 * Holds the locations of a regular map, building them through the location factory. An entry's
 * position in the server array is its location id, so entry 0 is location 0. A null or empty array
 * still yields a single location 0 with no progress data.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using utils;
using LitJson;
using Engine;

namespace Models
{
    public class MMap
    {
        private readonly MLocationFactory _locationFactory;

        public readonly int id;

        private readonly List<MLocation> _locations = new List<MLocation>();

        public MMap(JsonData map, MLocationFactory locationFactory)
        {
            _locationFactory = locationFactory;
            // Always 0 here.
            id = 0;

            if(map == null)
            {
                _locations.Add(locationFactory.Create(0, null, false));
                return;
            }
            JsonData[] arr = JsonDataAdapter.toArray(map);

            if (arr.Length == 0)
            {
                _locations.Add(locationFactory.Create(0, null, false));
                return;
            }

            update(new List<JsonData>(arr));
        }

        public void update(List<JsonData> map)
        {
            for (int i = 0; i < map.Count; i++)
            {
                // Existing locations are refreshed in place and new ones are created; none are
                // removed.
                findLocation(i, map[i]);
            }
        }

        public MLocation findLocation(int locationId, JsonData locationData = null)
        {
            // Returns the existing location with this code after updating it from the data, where
            // null data leaves it as is. Otherwise it creates and stores a regular, non-bonus
            // location.
            MLocation location = _locations.Find(x => x.code == locationId);

            if (location == null)
            {
                location = _locationFactory.Create(locationId, locationData, false);
                _locations.Add(location);
            }
            else
            {
                location.update(locationData);
            }

            return location;
        }
    }

    public class MMapFactory : Factory<JsonData, MMap>
    { }
}
