/*
 * Data for one goal row in the continuation window: its kind, label, score text and whether the
 * goal is met.
 */
namespace Kitchen
{
	public class ContinuationTaskData
	{
        public enum taskType
        {
            gold,
            clients,
            dish
        }

        public bool isTaskDone;
		public string taskLabel;
		public string taskScore;
		public taskType type;
	}
}
