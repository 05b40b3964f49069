/*
 * Opens the game's SQLite database when the server starts and loads the schema from odyssey.sql
 * into a new file. It then installs the shared OdysseyDBM.odbm and an empty allManagers list.
 * OnServerAddPlayer uses both, so the server must start before any player is added; each new
 * player loads from the database under the current userId.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Starts the game: opens the database and logs each joining player in.
/// </summary>
public class GameNetworkManager : NetworkManager {
	[Tooltip("The user id that the next player to join logs in as")]
	public string userId = "1";

	[Tooltip("The SQLite database file; a new one gets the game's SQL")]
	public string databaseFile = ":memory:";

	public override void OnStartServer() {
		// Checked before connecting. ":memory:" is never an existing file, so the default loads
		// odyssey.sql on every server start.
		bool isNew = !File.Exists (databaseFile);
		DatabaseManager dbm = new DatabaseManager (true);
		if (dbm.ConnectToSQLiteDatabase (databaseFile)) {
			// A true result from ConnectToSQLiteDatabase stops the server start here.
			throw new System.Exception ("Could not open the database: " + databaseFile);
		}

		if (isNew) {
			IDbCommand c = dbm.CreateCommand ();
			c.CommandText = File.ReadAllText (Path.Combine (System.AppContext.BaseDirectory, "odyssey.sql"));
			c.ExecuteNonQuery ();
			c.Dispose ();
		}

		OdysseyDBM.odbm = new OdysseyDBM (dbm);
		PlayerAttributesManager.allManagers = new LinkedList<PlayerAttributesManager> ();
	}

	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) {
		GameObject player = Instantiate (playerPrefab);
		PlayerAttributesManager attributes = player.GetComponent<PlayerAttributesManager> ();
		// userId is read when the player is added, so it must be set before the join.
		attributes.SetUserId (userId);
		attributes.LoadFromDB ();
		PlayerAttributesManager.allManagers.AddLast (attributes);
		NetworkServer.AddPlayerForConnection (conn, player, playerControllerId);
	}
}
