/*
 * Plain serializable shapes for server replies, each with a public parameterless constructor and
 * public fields whose short names serve as the JSON keys. The wrapper types carry any payload
 * under "response", and status defaults to "1" unless the reply sets it. The list types hold a
 * List of body entries. LevelCompleteBodyResponce nests the user and quest bodies and keeps two
 * parts as raw LitJson JsonData.
 */
using System.Collections.Generic;
using LitJson;
using System;

namespace Server {
	[Serializable]
	public class WrapperResponse
	{
		/// <summary>
		/// Typed as object, so any nested payload stays untyped and callers must cast or inspect
		/// it.
		/// </summary>
		public object response;
		public WrapperResponse() { }
	}

	[Serializable]
	public class WrapperWithStatusResponse : WrapperResponse
	{
		/// <summary>
		/// Keeps "1" when the reply omits status, because the field initializer runs before
		/// deserialization fills fields.
		/// </summary>
		public string status = "1";
		public WrapperWithStatusResponse() { }
	}

	[Serializable]
	public class OkResponce
	{
		public string status = "1";
		public OkResponce() { }
	}

	[Serializable]
	public class UserResponce
	{
		public UserBodyResponce u;
		public UserResponce() { }
	}

	[Serializable]
	public class UserBodyResponce
	{
		public int e;
		public int et;
		public UserBodyResponce() { }
	}

	[Serializable]
	public class MResponce
	{
		public List<MBodyResponce> m;
		public MResponce() { }
	}

	[Serializable]
	public class MBodyResponce
	{
		public int i;
		public int g;
		public int s;
		public MBodyResponce() { }
	}

	[Serializable]
	public class ChestsListResponce
	{
		public List<ChestBodyResponce> ce;
		public ChestsListResponce() { }
	}

	[Serializable]
	public class ChestBodyResponce
	{
		public int i;
		public int t;
		public int s;
		public ChestBodyResponce() { }
	}

	[Serializable]
	public class AAListResponce
	{
		public List<AABodyResponce> aa;
		public AAListResponce() { }
	}

	[Serializable]
	public class AABodyResponce
	{
		public int le;
		public int ls;
		public int time;
		public AABodyResponce() { }
	}

	[Serializable]
	public class ItemBodyResponce
	{
		public int c;
		public ItemBodyResponce() { }
	}

	[Serializable]
	public class ChiefHelpListResponce
	{
		public List<ChiefHelpBodyResponce> ch;
		public ChiefHelpListResponce() { }
	}

	[Serializable]
	public class ChiefHelpBodyResponce
	{
		public int i;
		public int s;
		public ChiefHelpBodyResponce() { }
	}

	[Serializable]
	public class ViralQuestObjectResponce
	{
		public ViralQuestBodyResponce vq;
		public ViralQuestObjectResponce() { }
	}

	/// <summary>
	/// Its keys match the object that SViralQuestLocation.getData builds: g, w, s and r, plus l and
	/// i, each of which holds m and h.
	/// </summary>
	[Serializable]
	public class ViralQuestBodyResponce
	{
		public int g;
		public bool w;
		public int s;
		public int st;
		public string r;
		/// <summary>
		/// The same nested type is reused for both l and i, since each is a pair of m and h counts.
		/// </summary>
		public ViralQuestPassLevelBodyResponce l;
		public ViralQuestPassLevelBodyResponce i;
		public ViralQuestBodyResponce() { }
	}

	[Serializable]
	public class ViralQuestPassLevelBodyResponce
	{
		public int m;
		public int h;
		public ViralQuestPassLevelBodyResponce() { }
	}

	[Serializable]
	public class LevelCompleteBodyResponce
	{
		public int s;
		public UserBodyResponce u;
		public ViralQuestBodyResponce vq;
		/// <summary>
		/// Kept as JsonData so that callers can read whatever structure arrives without a fixed
		/// type.
		/// </summary>
		public JsonData aa;
		public JsonData of;
		public LevelCompleteBodyResponce() { }
	}

	[Serializable]
	public class TaskBodyResponce
	{
		public int s;
		public int c;
		public TaskBodyResponce() { }
	}
}
