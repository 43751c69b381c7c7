/*
 * Keeps a process-wide highest ID for each key in one static dictionary; NewID increments it, and
 * SetMaxID only ever raises it.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	class CObjectID
	{
		/// <summary>
		/// MaxID for all entities
		/// </summary>
		static Dictionary<string, int> _maxIDList = new Dictionary<string, int>();

		public static int NewID(String key)
		{
			// For example, a new key "E" starts at 0, so NewID returns 1. A later SetMaxID("E", 0)
			// leaves it at 1, and DuplicateMaxID only raises the target key.
			return SetMaxID(key, GetMaxID(key) + 1);
		}

		public static int SetMaxID(String key, int maxID)
		{
			if (_maxIDList.ContainsKey(key) == true)
			{
				if (maxID > _maxIDList[key])
					_maxIDList[key] = maxID;
			}
			else
				_maxIDList.Add(key, maxID);
			return _maxIDList[key];
		}

		public static int GetMaxID(String key)
		{
			if (_maxIDList.ContainsKey(key) == false)
				_maxIDList.Add(key, 0);

			return _maxIDList[key];
		}

		public static void DuplicateMaxID(String key, String newKey)
		{
			SetMaxID(newKey, GetMaxID(key));
		}
	}
}
