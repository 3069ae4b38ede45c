// Stand-in for the online score service's client: a local score table. Nobody is signed in unless
// the caller sets Manager.CurrentUser.
using System;
using System.Collections.Generic;

namespace GameJolt.API.Core {

	public class MonoSingleton<T> where T : new() {
		public static T Instance { get; } = new T ();
	}
}

namespace GameJolt.API {

	public record User (string Name);

	public record Score (int Value, string Text, string UserName, int TableID, string ExtraData);

	public class Manager : Core.MonoSingleton<Manager> {
		public User CurrentUser { get; set; }
	}

	public static class Scores {
		public static readonly List<Score> Table = new List<Score> ();

		// Posts for the signed-in user; fails when nobody is signed in.
		public static void Add (int score, string text, int tableID, string extraData, Action<bool> callback) {
			User user = Manager.Instance.CurrentUser;
			if (user != null)
				Table.Add (new Score (score, text, user.Name, tableID, extraData));
			callback?.Invoke (user != null);
		}

		public static void Add (int score, string text, string guestName, int tableID, string extraData, Action<bool> callback) {
			Table.Add (new Score (score, text, guestName, tableID, extraData));
			callback?.Invoke (true);
		}
	}
}
