/*
 * Keeps the player's resources on the local server: currency, keys, energy, tokens, VIP and hero
 * data, timed actions and tutorial progress. The add and dec methods for keys, money, gold and
 * energy read the stored value, adjust it, log the change through LocalDataManager and write it
 * back. VIP and hero values are cached in LocalServer properties under u_v and u_h, and are read
 * from the local database only on a cache miss. Their setters write both the cache and an
 * asynchronous database update. Energy regeneration is computed lazily from the saved energy time
 * whenever updateEnergy runs.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using utils;

namespace Server
{
	public class SUser : SBaseUser
	{
		/// <summary>
		/// Energy granted by addProductsForNewest for early levels, clamped to the maximum.
		/// </summary>
		public static int START_LEVEL_PRODUCTS_MINIMUM = 10;
		public static string FIELD_time = "time";
		public static string FIELD_ACTIVE_ACTIONS_level_end = "le";
		public static string FIELD_ACTIVE_ACTIONS_level_start = "ls";

		public SUser()
		{
			
		}

		public override void addProductsForNewest(int openLevel)
		{
			if (openLevel >= 0) {
				// For openLevel 0 to 9 the player gets 10 energy, clamped. For example, with max
				// 30 and energy 25 energy is set to 30 instead of 35.
				if (openLevel <= 9 || (openLevel < 8)) {
					int maxEnergy = getMaxEnergy ();
					int energy = getEnergy ();
					if ((energy + START_LEVEL_PRODUCTS_MINIMUM) > maxEnergy) {
						setEnergy (maxEnergy);
					} else {
						addEnergy (START_LEVEL_PRODUCTS_MINIMUM);
					}
				}
			}
		}

		/// <summary>
		/// True when the local unix time lies within the tournament's start_time and end_time, both
		/// ends included.
		/// </summary>
		private bool isTournamentActive(){
			int timeNow = LocalServer.instance.unixTime;

			double timeStart = LocalServer.instance.tourXML.getTourAttribute("start_time");
			double timeEnd = LocalServer.instance.tourXML.getTourAttribute("end_time");

			return timeNow >= timeStart && timeNow <= timeEnd;
		}

		/// <summary>
		/// A value of zero or less, or a call outside the tournament window, leaves the resource
		/// unchanged.
		/// </summary>
		public override void addTournamentResource (int value){
			if (value > 0 && isTournamentActive()) {
				int coins = getTournamentResource();
				coins += value;

				setTournamentResource(coins);
			}
		}

		public override void addBonus(System.Xml.XmlNode bonus)
		{
			if(bonus == null) {
				return;
			}

			if(bonus.hasOwnProperty("gold") && bonus.attrAsInt("gold") > 0) {
				this.addGold(bonus.attrAsInt("gold"));
			}

			if(bonus.hasOwnProperty("money") && bonus.attrAsInt("money") > 0) {
				this.addMoney(bonus.attrAsInt("money"));
			}

			if(bonus.hasOwnProperty("keys") && bonus.attrAsInt("keys") > 0) {
				this.addKeys(bonus.attrAsInt("keys"));
			}

			// Pending regeneration is applied first, because once the bonus lifts energy to the
			// maximum, updateEnergy returns early and the elapsed time would no longer be counted.
			if(bonus.hasOwnProperty("energy") && bonus.attrAsInt("energy") > 0) {
				this.updateEnergy();
				this.addEnergy(bonus.attrAsInt("energy"));
			}
		}
		
		public override void addKeys(int value)
		{
			// Only positive key amounts are applied and logged. addMoney and addGold have no such
			// check, so a negative value lowers those balances.
			if(value > 0) {
				int keys = getKeys();
				keys += value;
				
				LocalDataManager.logResource(value, LocalDataManager.ResourseType.KEYS, LocalDataManager.OperationType.ADD);
				
				setKeys(keys);
			}
		}

		public override void addMoney(int value)
		{
			int coins = getMoney();
			coins += value;
			
			LocalDataManager.logResource(value, LocalDataManager.ResourseType.MONEY, LocalDataManager.OperationType.ADD);

			setMoney(coins);
		}

		public override void addGold(int value)
		{
			int gold = getGold ();
			gold += value;
			
			LocalDataManager.logResource(value, LocalDataManager.ResourseType.GOLD, LocalDataManager.OperationType.ADD);

			setGold (gold);
		}
		

		/// <summary>
		/// The cache is written first and then the database write of field v under u is queued, so
		/// getVip sees the new value at once.
		/// </summary>
		public override void setVip (LitJson.JsonData updated)
		{
			// update server/local XML
			LocalServer.instance.properties ["u_v"] = updated;
			// then : update local DB
			Dictionary<string, object> fields = new Dictionary<string, object> ();
			fields.Add ("v", updated);


			LocalDataManager.asyncDataUpdate ("u", "v", fields);
		}

		public override LitJson.JsonData getVip ()
		{
			LitJson.JsonData value = null;

			// On a cache miss the database value is read once and cached, so later reads come from
			// properties.
			if (!LocalServer.instance.properties.ContainsKey ("u_v")) {
				value = (LitJson.JsonData) LocalDataManager.getDataByKey ("u", "v");
				LocalServer.instance.properties ["u_v"] = value;
			} else {
				value = (LitJson.JsonData) LocalServer.instance.properties ["u_v"];
			}

			return value;
		}

		public override bool vipIsActive ()
		{
			LitJson.JsonData vip = getVip ();
			if (vip != null) {
				// Field c is compared as an expiry unix time. VIP counts as active up to and
				// including that second.
				if (vip.hasOwnProperty ("c") && vip ["c"].IsInt) {
					int vip_expired = vip ["c"].toInt ();
					if (vip_expired >= LocalServer.instance.unixTime) {
						return true;
					}
				}
			} 
			return false;
		}

		/// <summary>
		/// Returns null when VIP is inactive or the field is absent.
		/// </summary>
		public override LitJson.JsonData getVIPfield (string field)
		{
			if (vipIsActive ()) {
				LitJson.JsonData vip = getVip ();

				if (vip.hasOwnProperty (field)) {
					return vip[field];
				}
			} 
			return null;
		}

		public override void setHero (uint hero)
		{
			// update server/local XML
			LocalServer.instance.properties ["u_h"] = hero;
			// then : update local DB
			Dictionary<string, object> fields = new Dictionary<string, object> ();
			fields.Add ("h", hero);

			LocalDataManager.asyncDataUpdate ("u", "h", fields);
		}

		public override uint getHero ()
		{
			uint value = 0;

			if (!LocalServer.instance.properties.ContainsKey ("u_h")) {
				// Both branches cast straight to uint, so the stored or cached object must be a
				// boxed uint.
				value = (uint) LocalDataManager.getDataByKey ("u", "h");
				LocalServer.instance.properties ["u_h"] = value;
			} else {
				value = (uint) LocalServer.instance.properties ["u_h"];
			}

			return value;
		}

		public override void addEnergy(int value)
		{
			int energy = getEnergy();
			energy += value;
			
			LocalDataManager.logResource(value, LocalDataManager.ResourseType.ENERGY, LocalDataManager.OperationType.ADD);
			
			setEnergy(energy);
		}

		public override void addLotteryTokens(int value)
		{
			int tokens = getTokens();
			tokens += value;
			
			setTokens(tokens);
		}

		public override void updateEnergy()
		{
			// Each whole ENERGY_RESTORE_TIME period since the saved energy time adds one energy.
			// Full energy returns at once and leaves the time untouched.
			int maxEnergy = getMaxEnergy();
			int energy    = getEnergy();
			
			if(energy >= maxEnergy) {
				return;
			}
			
			int savedTime = getEnergyTime();
			
			// For example, with a restore time of 300, saved time 1000 and now 1950, three periods
			// pass. Energy rises by 3 and the saved time moves to 1900, keeping the 50 leftover
			// seconds.
			double iterationEnergyRestoreTime = (LocalServer.instance.unixTime - savedTime) / ENERGY_RESTORE_TIME;
			int energyForTime      = (int) Math.Floor(iterationEnergyRestoreTime);
			
			if(energyForTime == 0) {
				return;
			}
			
			energy    = Math.Min(maxEnergy, energy + energyForTime);

			// Reaching the maximum resets the clock to now, so leftover seconds are not carried
			// while energy is full.
			if(energy == maxEnergy) {
				savedTime = LocalServer.instance.unixTime;
			} else {
				savedTime += energyForTime * ENERGY_RESTORE_TIME;
			}

			setEnergy(energy);
			setEnergyTime(savedTime);
		}
		
		public override void decEnergy(int value)
		{
			int timeNow   = LocalServer.instance.unixTime;
			int maxEnergy = getMaxEnergy();
			int energy    = getEnergy();
			
			// The regeneration clock starts only when energy drops from full to below the maximum.
			// For example, with max 30 and energy 30, spending 5 sets the energy time to now.
			if(energy >= maxEnergy && (energy - value) < maxEnergy) {
				setEnergyTime(timeNow);
			}
			
			LocalDataManager.logResource(value, LocalDataManager.ResourseType.ENERGY, LocalDataManager.OperationType.DEC);
			
			energy -= value;
			
			setEnergy(energy);
		}		

		public override void decMoney(int value)
		{
			int coins    = getMoney();
			coins        -= value;
			
			LocalDataManager.logResource(value, LocalDataManager.ResourseType.MONEY, LocalDataManager.OperationType.DEC);

			setMoney(coins);
		}
		
		public override void decKeys(int value)
		{
			int keys    = getKeys();
			keys        -= value;
			
			LocalDataManager.logResource(value, LocalDataManager.ResourseType.KEYS, LocalDataManager.OperationType.DEC);
			
			setKeys(keys);
		}

		public override void decGold(int value)
		{
			// A zero amount returns before logging, so no empty entry is recorded.
			if (value == 0) 
			{
				return;
			}

			int gold    = getGold();
			gold -= value;

			LocalDataManager.logResource(value, LocalDataManager.ResourseType.GOLD, LocalDataManager.OperationType.DEC);

			setGold(gold);
		}

		/// <summary>
		/// Builds a filtered copy of the active actions. Entries with a time field keep only that
		/// field and are dropped once that time has passed. Entries with an le field are kept whole
		/// and dropped once the last level exceeds it. Entries with neither field are left out.
		/// Storage is overwritten with the result only when something was removed.
		/// </summary>
		public override JsonData getActiveActionData ()
		{
			JsonData data = getActiveActions ();
			// An empty array is turned into an object so its keys can be enumerated below.
			if (data.IsArray && data.Count == 0) {
				data.SetJsonType (JsonType.Object);
			}
			JsonData result = new JsonData ();
			result.SetJsonType (JsonType.Object);
			bool changed = false;
			if (data != null) {
				ICollection keys = ((IDictionary) data).Keys;
				foreach (string key in keys) {
					JsonData jsonData = data [key];

					if(jsonData.hasOwnProperty(FIELD_time)) 
					{
						JsonData rem = new JsonData();
						rem.SetJsonType (JsonType.Object);
						rem[FIELD_time] = (int)jsonData[FIELD_time];
						// For example, time 1000 at now 1200 gives -200, so the entry is removed
						// from both result and data.
						int result_time = (int)jsonData[FIELD_time] - LocalServer.instance.unixTime;
						result[key] = rem;
						if(result_time < 0)
						{
							changed = true;
							unset(ref result, key);
							unset(ref data, key);
						}

					}


					if(jsonData.hasOwnProperty(FIELD_ACTIVE_ACTIONS_level_end)) 
					{
						result[key] = jsonData;
						// For example, le 15 with last level 16 drops the entry, while at last
						// level 15 it stays.
						if(LocalServer.instance.progress.getLastLevel() > int.Parse(jsonData[FIELD_ACTIVE_ACTIONS_level_end].ToString())) 
						{	
							changed = true;
							unset(ref result, key);
							unset(ref data, key);
						}
					}

				}

				// When key 1008 is present, the offer's status attribute decides. Status 1 removes
				// keys 1015 and 1016 from the result, and any other status removes 1008 itself.
				if(result.hasOwnProperty("1008")) {
					
					int status = XmlDataAdapter.attrAsInt (LocalServer.instance.offersXML.getOffer("1008"), "status");
					
					bool cond = status == 1;
					
					if(cond) {
						if(result.hasOwnProperty("1015")) {
							changed = true;
							unset(ref result, "1015");
						}
						
						if(result.hasOwnProperty("1016")) {
							changed = true;
							unset(ref result, "1016");
						}
						
					} else if(result.hasOwnProperty("1008")) {
						unset(ref result, "1008");
						changed = true;
					} 
				} 
				
				if(changed) {
					setActiveActions(result);
				}
				
			}
			return result;
		}

		/// <summary>
		/// Replaces the caller's JsonData with a copy lacking key. For an object, every other key
		/// is copied. For an array, elements that contain key are left out. Any other type becomes
		/// a new empty JsonData.
		/// </summary>
		private void unset(ref JsonData jsonData, string key) {
			JsonData newJsonData = new JsonData ();
			if (jsonData.IsArray) {
				newJsonData.SetJsonType (JsonType.Array);
				for (int i = 0; i < jsonData.Count; i++) {
					if(!jsonData[i].hasOwnProperty(key)) {
						newJsonData.Add (jsonData[i]);
					}
					
				}
			} else if (jsonData.IsObject) {
				newJsonData.SetJsonType (JsonType.Object);
				ICollection keysColl = ((IDictionary) jsonData).Keys;
				
				foreach (string key2 in keysColl) {
					if(key2 != key) {
						newJsonData[key2] = jsonData[key2];
					}

				}
			}
			
			jsonData = newJsonData;
		}
		
		

		/// <summary>
		/// Extends unlimited energy. If the stored end time is already past, the count starts from
		/// now; otherwise it is added to the end time. For example, end 500 at now 600 with count
		/// 60 gives 660.
		/// </summary>
		public override void addInfinityEnegryTime (int count)
		{
			int timeNow   = LocalServer.instance.unixTime;

			int time = getInfinityEnegryTime();

			if(timeNow > time) {
				setInfinityEnegryTime(timeNow + count);
			} else {
				setInfinityEnegryTime(time + count);
			}
		}

		/// <summary>
		/// Matches by substring, so an id counts as present if it occurs anywhere inside one of the
		/// comma-separated checkPoint entries.
		/// </summary>
		private bool isExists(string id) {
			bool res = false;
			string[] checkPoints = XmlDataAdapter.attrAsString(LocalServer.instance.gameXML["tutorial"], "checkPoint").Split(new char[] {','});
			for(int i = 0; i < checkPoints.Length; i++) {
				if(checkPoints[i].IndexOf(id) != -1) {
					res = true;
					break;
				}
			}
			return res;
		} 


		/// <summary>
		/// Returns true only when every key of updated passes isExists. Null or empty input gives
		/// false.
		/// </summary>
		public bool checkTutor(JsonData updated) {
			if (updated == null || updated.Count == 0) return false;
			
			
			Dictionary<string, object> arr = new Dictionary<string, object> ();
			if (updated != null  && updated.Count > 0)
			{
				arr = externalLib.Json.ToObject<Dictionary<string, object>>(externalLib.Json.ToJson(updated, false, false));
			}



			string[] checkPoints = XmlDataAdapter.attrAsString(LocalServer.instance.gameXML["tutorial"], "checkPoint").Split(new char[] {','});
			
			foreach (KeyValuePair<string, object> ent in arr) {
				
				if(!isExists(ent.Key)) 
				{
					return false;
				}
			}
			return true;
			


		}

		/// <summary>
		/// Merges updates into the stored tutorial object. Integer values 0 or 1 overwrite the key.
		/// Other values start a one-element array for a new key or are appended to an existing
		/// array.
		/// </summary>
		public override void updateTutorialNew (JsonData updated)
		{
			checkTutor(updated);
			
			JsonData tutor = getTutorial ();
			
			if (tutor.IsArray && tutor.Count == 0)
			{
				tutor.SetJsonType (JsonType.Object);
			}
			
			ICollection keys = ((IDictionary) updated).Keys;
			foreach (string key in keys) {
				JsonData jsonData = updated[key];
				if (jsonData.IsInt && ((int) jsonData == 1  || (int) jsonData == 0))
				{
					tutor[key] = jsonData; 
				}
				else if(!tutor.hasOwnProperty(key))
				{
					JsonData arr = new JsonData();
					arr.SetJsonType(JsonType.Array);
					arr.Add(jsonData);
					tutor[key] = new JsonData(); 
					tutor[key] = arr;
				}
				else if (tutor[key].IsArray)
				{
					// This is a reference comparison: the value is appended unless it is the very
					// same JsonData instance. An existing key that is not an array keeps its value
					// for such updates.
					if((object)tutor[key] != (object)jsonData)
					tutor[key].Add(jsonData);
					else
					{
						tutor[key] = new JsonData(); 
						tutor[key] = jsonData;
					}
				}
			}
			
			setTutorial (tutor);


		}
	}
}
