/*
 * Loads two CSV event tables, one-shot flash events and persistent save events, and picks the next
 * event whose condition holds and that has not been shown yet. CreateEventInformation turns each
 * row into an EventInformation. Flash shown-state lives in m_showFlashEventTable and resets on
 * reload, while save events keep one bit per id in SaveVariable.SaveEventFlagsList. Callers get a
 * candidate from FindCompleteEvent and then mark it with ShowedEvent, since finding marks nothing.
 */
using System;
using System.Collections.Generic;
using Vallara;
using UnityEngine;

namespace GameSystem
{
	internal class EventTable : Singleton<EventTable>
	{
		public enum EEventType
		{
			Flash,
			Save
		}

		private enum EFormat
		{
			ID,
			MessageID,
			Condition,
			Action
		}

		/// <summary>
		/// Bits per int in the save flag list; GetSaveEventFlagIndex and GetSaveEventFlagListSize
		/// both divide ids by it.
		/// </summary>
		private const int FLAG_SIZE = 32;
		private Dictionary<int, EventInformation> m_flashEventTable = new Dictionary<int, EventInformation>();
		private Dictionary<int, EventInformation> m_saveEventTable = new Dictionary<int, EventInformation>();
		/// <summary>
		/// Shown state of flash events, keyed like m_flashEventTable. Both are filled together, so
		/// every loaded flash id has an entry, which IsShowedEvent and ShowedEvent assert.
		/// </summary>
		private Dictionary<int, bool> m_showFlashEventTable = new Dictionary<int, bool>();

		private EventTable()
		{
		}

		public void LoadFlashEventAssetFile(TextAsset i_asset)
		{
			VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
			VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");
			// Both flash dictionaries are cleared, so every flash event counts as unshown after a
			// reload; a duplicate id trips the assert and then makes Dictionary.Add throw.
			m_flashEventTable.Clear();
			m_showFlashEventTable.Clear();
			string[] lines = i_asset.text.Split('\n');
			foreach (string line in lines)
			{
				EventInformation eventInfo = CreateEventInformation(line, EEventType.Flash);
				if (eventInfo == null)
				{
					continue;
				}
				VallaraDebug.Assert(!m_flashEventTable.ContainsKey(eventInfo.ID), "Already created event! id=" + eventInfo.ID);
				m_flashEventTable.Add(eventInfo.ID, eventInfo);
				m_showFlashEventTable.Add(eventInfo.ID, false);
			}
		}

		public void LoadSaveEventAssetFile(TextAsset i_asset)
		{
			VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
			VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");
			m_saveEventTable.Clear();
			string[] lines = i_asset.text.Split('\n');
			foreach (string line in lines)
			{
				EventInformation eventInfo = CreateEventInformation(line, EEventType.Save);
				if (eventInfo == null)
				{
					continue;
				}
				VallaraDebug.Assert(!m_saveEventTable.ContainsKey(eventInfo.ID), "Already created event! id=" + eventInfo.ID);
				m_saveEventTable.Add(eventInfo.ID, eventInfo);
			}
			// The stored flag list is replaced by zeros, one int per 32 ids up to the highest
			// loaded id, so IsShowedEvent can index it for any loaded id.
			SaveSystem.SaveVariable.Instance.ClearSaveEventFlagsList();
			var list = new List<int>();
			for (int i = 0, n = GetSaveEventFlagListSize(); i < n; ++i)
			{
				list.Add(0);
			}
			SaveSystem.SaveVariable.Instance.SaveEventFlagsList = list.ToArray();
		}

		/// <summary>
		/// Flash events are checked before save events; within each table the order is the
		/// dictionary's enumeration order. Returns null when every event is shown or none
		/// qualifies.
		/// </summary>
		public EventInformation FindCompleteEvent()
		{
			foreach (KeyValuePair<int, EventInformation> pair in m_flashEventTable)
			{
				if (IsShowedEvent(pair.Key, EEventType.Flash))
				{
					continue;
				}
				EventInformation eventInfo = pair.Value;
				if (CheckMeetCondition(eventInfo.ConditionType, eventInfo.ConditionParam))
				{
					return eventInfo;
				}
			}
			foreach (KeyValuePair<int, EventInformation> pair in m_saveEventTable)
			{
				if (IsShowedEvent(pair.Key, EEventType.Save))
				{
					continue;
				}
				EventInformation eventInfo = pair.Value;
				if (CheckMeetCondition(eventInfo.ConditionType, eventInfo.ConditionParam))
				{
					return eventInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Marks every flash event whose condition holds at this moment as shown without returning
		/// any, so FindCompleteEvent will offer only flash events that qualify later.
		/// </summary>
		public void SetFlagAlreadyShowedFlashEvent()
		{
			foreach (KeyValuePair<int, EventInformation> pair in m_flashEventTable)
			{
				if (IsShowedEvent(pair.Key, EEventType.Flash))
				{
					continue;
				}
				EventInformation eventInfo = pair.Value;
				if (CheckMeetCondition(eventInfo.ConditionType, eventInfo.ConditionParam))
				{
					ShowedEvent(eventInfo.ID, EEventType.Flash);
				}
			}
		}

		public void ShowedEvent(int i_id, EEventType i_type)
		{
			if (i_type == EEventType.Flash)
			{
				VallaraDebug.Assert(m_showFlashEventTable.ContainsKey(i_id), "Not found Event! id=" + i_id);
				m_showFlashEventTable[i_id] = true;
			}
			else if (i_type == EEventType.Save)
			{
				// For a save event the id is split into an int index and a bit mask, e.g. id 37
				// passes index 1 and mask 32 to AddSaveEventFlags.
				int flagLineIndex;
				int flags;
				GetSaveEventFlagIndex(out flagLineIndex, out flags, i_id);
				SaveSystem.SaveVariable.Instance.AddSaveEventFlags(flagLineIndex, flags);
			}
		}

		private bool IsShowedEvent(int i_id, EEventType i_type)
		{
			if (i_type == EEventType.Flash)
			{
				VallaraDebug.Assert(m_showFlashEventTable.ContainsKey(i_id), "Not found event id! id" + i_id);
				return m_showFlashEventTable[i_id];
			}
			else if (i_type == EEventType.Save)
			{
				int flagLineIndex;
				int flags;
				GetSaveEventFlagIndex(out flagLineIndex, out flags, i_id);
				int[] eventFlagList = SaveSystem.SaveVariable.Instance.SaveEventFlagsList;
				VallaraDebug.Assert(flagLineIndex < eventFlagList.Length, "Invalid flagLineIndex! index=" + flagLineIndex);
				// Shown when the event's bit is set in its int, e.g. id 37 tests bit 5 of entry 1.
				return (eventFlagList[flagLineIndex] & flags) != 0;
			}
			return false;
		}

		/// <summary>
		/// Parses a row of ID,MessageID,Condition,Action; blank rows and rows with fewer than four
		/// fields yield null and are skipped by both loaders.
		/// </summary>
		private EventInformation CreateEventInformation(string i_format, EEventType i_eventType)
		{
			if (string.IsNullOrEmpty(i_format))
			{
				return null;
			}
			string[] param = i_format.Split(',');
			if (param.Length < Enum.GetValues(typeof(EFormat)).Length)
			{
				return null;
			}
			int id = int.Parse(param[(int)EFormat.ID]);
			string messageID = param[(int)EFormat.MessageID];
			string action = param[(int)EFormat.Action];
			string condition = param[(int)EFormat.Condition];
			// Condition is an EConditionType name, optionally followed by ':' and a number.
			// HamsterCount:500 gives HamsterCount with 500, while UpdateVersion alone gives a
			// parameter of 0. An unknown name or a non-numeric field throws from Enum.Parse or
			// ulong.Parse.
			string[] conditionParam = condition.Split(':');
			EventInformation.EConditionType conditionType = (EventInformation.EConditionType)Enum.Parse(typeof(EventInformation.EConditionType), conditionParam[0]);
			ulong conditionValue = conditionParam.Length > 1 ? ulong.Parse(conditionParam[1]) : 0;
			return new EventInformation(id, messageID, conditionType, conditionValue, action, i_eventType);
		}

		/// <summary>
		/// One int per 32 ids, from 0 up to the largest id: a largest id of 70 gives 70/32+1 = 3
		/// entries, and an empty table still gives 1.
		/// </summary>
		private int GetSaveEventFlagListSize()
		{
			int maxID = 0;
			foreach (int id in m_saveEventTable.Keys)
			{
				maxID = Math.Max(maxID, id);
			}
			return (maxID / FLAG_SIZE) + 1;
		}

		/// <summary>
		/// Id 37 gives index 37/32 = 1 and mask 1&lt;&lt;(37%32) = 1&lt;&lt;5 = 32.
		/// </summary>
		private void GetSaveEventFlagIndex(out int o_listIndex, out int o_flags, int i_id)
		{
			int flagIndex = (i_id % FLAG_SIZE);
			o_flags = 1 << flagIndex;
			o_listIndex = i_id / FLAG_SIZE;
		}

		/// <summary>
		/// Condition types without a case here count as not met.
		/// </summary>
		private bool CheckMeetCondition(EventInformation.EConditionType i_condition, ulong i_param)
		{
			switch (i_condition)
			{
				case EventInformation.EConditionType.UpdateVersion:
					return GameVariable.IsUpdateVersion;
				case EventInformation.EConditionType.CompletePictureBook:
					return CheckMeetConditionCompletePictureBook((int)i_param);
				case EventInformation.EConditionType.HamsterCount:
					return CheckMeetConditionHamsterCount(i_param);
			}
			return false;
		}

		private bool CheckMeetConditionCompletePictureBook(int i_generation)
		{
			return Mandragora.MandragoraTable.Instance.IsUnlockGeneration(i_generation);
		}

		/// <summary>
		/// Adds CropStorage.ComputeReserveAddCount() to the saved HamsterCount; the condition is
		/// met when the sum reaches the threshold, e.g. 480 + 20 against 500.
		/// </summary>
		private bool CheckMeetConditionHamsterCount(ulong i_count)
		{
			ulong count = SaveSystem.SaveVariable.Instance.HamsterCount;
			count += Mandragora.CropStorage.Instance.ComputeReserveAddCount();
			if (count >= i_count)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Immutable description of one table row. Type records which table it came from, so
	/// ShowedEvent can be called with ID and Type taken straight from the returned object.
	/// </summary>
	internal class EventInformation
	{
		public enum EConditionType
		{
			CompletePictureBook,
			HamsterCount,
			UpdateVersion
		}

		public EventInformation(int i_id, string i_messageID, EConditionType i_conditionType, ulong i_conditionParam, string i_action, EventTable.EEventType i_eventType)
		{
			ID = i_id;
			MessageID = i_messageID;
			ConditionType = i_conditionType;
			ConditionParam = i_conditionParam;
			ActionString = i_action;
			Type = i_eventType;
		}

		public int ID { get; private set; }
		public string MessageID { get; private set; }
		public EConditionType ConditionType { get; private set; }
		public ulong ConditionParam { get; private set; }
		public string ActionString { get; private set; }
		public EventTable.EEventType Type { get; private set; }
	}
}
