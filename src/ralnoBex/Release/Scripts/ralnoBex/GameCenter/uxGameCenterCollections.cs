/*
 * Stores Game Center objects under their ids. A dictionary serves lookups by id, and a list keeps
 * the order in which items were added for index access, ToArray and name search. Add puts each
 * item into both, so they stay in step. Add refuses duplicate ids and refuses any item once the
 * uxGameCenter singleton reports it has started. The leaderboard subclass adds score updates by
 * id.
 */
using UnityEngine;
using System;
using systemCollections = System.Collections.Generic;

namespace ralnoBex.GameCenter {
	public abstract class uxGameCenterObjectsCollection<T> where T : uxGameCenterObject {
		//--------------------------------

		protected systemCollections.Dictionary<string, T> _dictionary = new systemCollections.Dictionary<string, T>();
		protected systemCollections.List<T> _list = new systemCollections.List<T>();

		protected internal uxGameCenterObjectsCollection() {
		}

		//--------------------------------

		public T Find(string id) {
			T t = null;
			_dictionary.TryGetValue(id, out t);
			return t;
		}

		public T FindByName(string name) {
			if (String.IsNullOrEmpty(name)) {
				return null;
			}
			// Only the part after the last dot counts: "game.board.top" becomes "top", and "game."
			// becomes empty and returns null.
			var index = name.LastIndexOf('.');
			if (index >= 0) {
				name = name.Substring(index+1);
			}
			if (String.IsNullOrEmpty(name)) {
				return null;
			}
			// This is a linear scan in insertion order, so the first match wins: with "a.top" and
			// "b.top", "top" always finds whichever was added first.
			for (int i=0; i < _list.Count; i++) {
				var id = _list[i].Id;
				index = id.LastIndexOf('.');
				if (index >= 0) {
					id = id.Substring(index+1);
				}
				if (id == name) {
					return _list[i];
				}
			}
			return null;
		}

		public void Add(T item) {
			if (uxGameCenter.Instance.IsStarted) {
				throw new System.InvalidOperationException(string.Format("Failed to add item with id '{0}' because GameCenter is already started", item.Id));
			}
			var t = Find(item.Id);
			if (t != null) {
				throw new System.Exception(string.Format("Item with id '{0}' is already exists", item.Id)); 
			}
			_dictionary.Add(item.Id, item);
			_list.Add(item);
		}

		public int Count { get { return _dictionary.Count; } }

		public T this[int index] { 
			get { 
				return _list[index];
			}
		}

		public T this[string id] { 
			get { 
				// Unlike Find, this indexer throws KeyNotFoundException for an unknown id.
				return _dictionary[id];
			}
		}

		public T[] ToArray() {
			return _list.ToArray();
		}

		//--------------------------------
	}
	
	public class uxLeaderboardsCollection : uxGameCenterObjectsCollection<uxLeaderboard> {
		//--------------------------------

		public uxLeaderboardsCollection() : base() {
		}

		//--------------------------------

		public bool SetScore(string id, int score) {
			var leaderboard = Find(id);
			if (leaderboard == null) {
				return false;
			}
			// This goes through the local path, which only raises the score, so setting 10 over 30
			// changes nothing but still returns true.
			leaderboard.Score = score;
			return true;
		}

		//--------------------------------
	}

} // namespace ralnoBex.GameCenter
