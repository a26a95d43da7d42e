/*
 * Keeps the player's map tasks in memory. The constructor reads them once from the local data,
 * setTask merges new task states into them through updateTasks and marks them changed, and save
 * writes the whole set back only when something changed. Call save after the updates you want
 * kept.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The map tasks of the player data: {"mapIndex":{"taskId":{c:progress, s:rewarded 0/1}}}.
    /// </summary>
    public class STask
    {
        private const string KEY_TASKS = "t";

        private readonly JsonData _tasks;
        private bool _changed;

        public STask()
        {
            // The stored value is read under key "t"; when it is missing or not a JSON object, the
            // store starts as an empty object.
            _tasks = (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_TASKS);
            if (_tasks == null || !_tasks.IsObject)
            {
                _tasks = new JsonData();
                // The empty store is given the object type, so the checks on it and its later keys
                // behave as for a loaded object.
                _tasks.SetJsonType(JsonType.Object);
            }
        }

        /// <summary>
        /// Takes the tasks' new states, map by map; null changes nothing.
        /// </summary>
        public void updateTasks(JsonData tasks)
        {
            if (tasks == null || !tasks.IsObject)
            {
                return;
            }
            foreach (string mapId in ((IDictionary)tasks).Keys)
            {
                // A map with no entry, or one that is not an object, gets a fresh empty object, so
                // any non-object value there is dropped.
                if (!_tasks.hasOwnProperty(mapId) || !_tasks[mapId].IsObject)
                {
                    _tasks[mapId] = new JsonData();
                    _tasks[mapId].SetJsonType(JsonType.Object);
                }
                foreach (string taskId in ((IDictionary)tasks[mapId]).Keys)
                {
                    // Each task is replaced whole, and other tasks of the same map are kept.
                    // Example: store {"0":{"5":…}} updated with {"0":{"7":…}} ends with both tasks
                    // 5 and 7.
                    _tasks[mapId][taskId] = tasks[mapId][taskId];
                }
            }
            // The flag is raised for any object passed in, even one with no keys.
            _changed = true;
        }

        /// <summary>
        /// A task's state {c, s}, or null.
        /// </summary>
        public JsonData getTask(int mapId, int taskId)
        {
            string map = mapId.ToString();
            string task = taskId.ToString();
            // Keys are compared as strings, so map 0 task 12 is looked up as "0" then "12". A
            // missing map or task gives null.
            return _tasks.hasOwnProperty(map) && _tasks[map].hasOwnProperty(task) ? _tasks[map][task] : null;
        }

        public void setTask(int mapId, int taskId, JsonData state)
        {
            // A one-map, one-task update is built so that setTask shares the merge and the change
            // flag of updateTasks.
            JsonData update = new JsonData();
            update[mapId.ToString()] = new JsonData();
            update[mapId.ToString()][taskId.ToString()] = state;
            updateTasks(update);
        }

        public void save()
        {
            if (!_changed)
            {
                return;
            }
            // The whole tasks object is sent under "t". The flag is cleared as soon as the
            // asynchronous write is started.
            LocalDataManager.asyncDataUpdate(string.Empty, KEY_TASKS, new Dictionary<string, object> { { KEY_TASKS, _tasks } });
            _changed = false;
        }
    }
}
