/*
 * Keeps one persistent network client that connects to game servers and turns their packets into
 * lobby and match updates. Singleplayer and hosting first ask a master server on a worker thread,
 * which answers with a "host:port" pair. That pair is queued back to the main thread and passed to
 * JoinServer, which performs the handshake and loads the game scene. An asynchronous read callback
 * then drains gamesocket and hands each batch to the main thread through
 * UnityMainThreadDispatcher. There, one switch on the command id updates the controllers and scene
 * objects. The ip, port, last_packet and stored reconnect key together let ReconnectWithSessionKey
 * resume a dropped session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class NetworkController : MonoBehaviour {
	/// <summary>
	/// Singleton instance assigned in Awake; other scripts reach the client through it.
	/// </summary>
	public static NetworkController current;
	public TcpSocket gamesocket;
	/// <summary>
	/// When set, every received packet is written to the Unity log before it is handled.
	/// </summary>
	public bool packetLogger;
	public bool useLocal;

	/// <summary>
	/// ip and port are filled only after a server answers "ok" and are cleared by StopHost, so a
	/// null ip means there is no session to resume.
	/// </summary>
	private string ip;
	private int port;
	/// <summary>
	/// Highest packet timestamp seen so far; it is sent with the reconnect key when a session is
	/// resumed.
	/// </summary>
	private long last_packet;

	public string serverListUrl = "dev.example/mm/";

	public string masterServerIp = "127.0.0.1";
	public int masterServerPort = 1306;

	private void Awake()
	{
		// The existence check runs before anything else, so a duplicate created by reloading a
		// scene is removed without touching the master server settings or the singleton.
		if (current != null)
		{
			Destroy(gameObject);
			return;
		}
		if(useLocal)
		{
			masterServerIp = "127.0.0.1";
		}

		current = this;
		// The object survives scene loads, which matters because joining loads "game" and StopHost
		// loads "menu" while this component must keep the socket.
		DontDestroyOnLoad(gameObject);
	}

	public void JoinServer(string ip, int port, string password = null)
	{
		StartCoroutine(_JoinServer(ip, port, password));
	}

	/// <summary>
	/// Runs as a coroutine on the main thread, and is also reached from worker threads through the
	/// dispatcher, so the DNS lookup and handshake below block the main thread until they finish.
	/// </summary>
	IEnumerator _JoinServer(string ip, int port, string password = null)
	{
		CustomSceneManager.ShowLoadingScreen(true);

		// Yielding once before the blocking work lets the engine continue its loop so the loading
		// screen is shown first.
		yield return new WaitForFixedUpdate();
		try
        {
			// Any previous connection is closed first, so at most one game socket is held.
			if(gamesocket!=null)
			{
				gamesocket.close();
				gamesocket = null;
			}

			// The loopback literal skips DNS; any other host is resolved and replaced by its first
			// address, and an empty address list leaves the string unchanged.
			if (!ip.Equals("127.0.0.1"))
			{
				IPHostEntry ipHost = Dns.GetHostEntry(ip);
				if (ipHost.AddressList.Length > 0)
				{
					ip = ipHost.AddressList[0].ToString();
				}
			}

			// An empty password is treated like no password, so no third field is sent and no hash
			// is made.
			if(password!=null && password.Length==0)
			{
				password = null;
			}

			if(password!=null)
			{
				password = MD5.CalculateMD5Hash(password);
			}

			gamesocket = new TcpSocket(ip, port);
			// Handshake line is username, user id and optional password hash, separated by tabs.
			gamesocket.writeLine(Userdata.current.username + "\t" + Userdata.current.userid + (password != null? "\t"+password : ""));
			string response = gamesocket.readLine();
			// Only the exact reply "ok" counts as accepted; anything else is shown to the player
			// as the argument of the wrong-password message.
			if(response.Equals("ok"))
			{
				// Stored only on success, so ReconnectWithSessionKey later reconnects to the
				// server that actually accepted the player.
				this.port = port;
				this.ip = ip;

				UnityMainThreadDispatcher.Instance().Enqueue(() => {
					CustomSceneManager.LoadScene("game", false, true);
				});
			} else
			{
				// The inner catch ignores a failure to show the panel, for example when the main
				// menu controller is not present.
				try
				{
					MainMenuController.current.showErrorPanel(string.Format(Translator.getMiscTranslation("wrong_server_password"),response));
				}
				catch
				{

				}
			}
		}
		catch
        {
			// Any failure in resolving, connecting or the handshake resets the connection state
			// and returns to the menu.
			StopHost();
        }
	}

	public void PlaySingleplayer(string level)
    {
		StartCoroutine(_PlaySingleplayer(level));
    }

	/// <summary>
	/// The tutorial needs no server and loads directly; every other level is requested from the
	/// master server on a worker thread so its blocking socket calls stay off the main thread.
	/// </summary>
	IEnumerator _PlaySingleplayer(string level)
	{
		CustomSceneManager.ShowLoadingScreen(true);
		yield return new WaitForFixedUpdate();

		Thread subthread = new Thread(() => {

			if (level == "tutorial")
			{
				UnityMainThreadDispatcher.Instance().Enqueue(() => {
					CustomSceneManager.LoadScene("tutorial", true, true);
				});
				return;
			}

			TcpSocket g_socket = null;
			try
			{
				string ip = masterServerIp;
				if (!ip.Equals("127.0.0.1"))
				{
					IPHostEntry ipHost = Dns.GetHostEntry(masterServerIp);
					if (ipHost.AddressList.Length > 0)
					{
						ip = ipHost.AddressList[0].ToString();
					}
				}

				g_socket = new TcpSocket(ip, masterServerPort);
				// Request line is the room name, a tab, then "pve" followed directly by the level
				// with no separator, for example level "3" gives "pve3".
				g_socket.writeLine(Userdata.current.username + "'s Server\tpve" + level);
				string response = g_socket.readLine();
				string[] server_data = response.Split(':');
				// The master server connection is used for this single request and reply only, so
				// it is closed before joining.
				g_socket.close();

				// JoinServer starts a coroutine, so the join is queued to the main thread rather
				// than called from this worker thread.
				UnityMainThreadDispatcher.Instance().Enqueue(() => {
					JoinServer(server_data[0], int.Parse(server_data[1]));
				});
			} catch
			{
				// On failure the master socket is closed if it was opened and the loading screen
				// is hidden, leaving the player where they were.
				if (g_socket != null)
					g_socket.close();
				CustomSceneManager.HideLoadingScreen();
			}
		});
		subthread.Start();

	}

	public void HostServer()
	{
		StartCoroutine(_HostServer());
	}

	/// <summary>
	/// Same master server flow as singleplayer, but requests a "pvp" room and can attach a password
	/// taken from the host input field.
	/// </summary>
	IEnumerator _HostServer()
	{
		CustomSceneManager.ShowLoadingScreen(true);
		yield return new WaitForFixedUpdate();

		Thread subthread = new Thread(() =>
		{
			TcpSocket g_socket = null;
			try
			{
				string ip = masterServerIp;
				if (!ip.Equals("127.0.0.1"))
				{
					IPHostEntry ipHost = Dns.GetHostEntry(masterServerIp);
					if (ipHost.AddressList.Length > 0)
					{
						ip = ipHost.AddressList[0].ToString();
					}
				}

				string password = null;
				// The catch covers the input field or its controller being unavailable, in which
				// case the room is requested without a password.
				try
                {
					password = MainMenuController.current.host_server_input.text;
					if(password.Length == 0)
                    {
						password = null;
                    }
				}
				catch
                {

                }

				if(password != null)
                {
					password = MD5.CalculateMD5Hash(password);
                }

				g_socket = new TcpSocket(ip, masterServerPort);
				// Request line is the room name, a tab and "pvp", then a tab and the password hash
				// only when a password was given.
				g_socket.writeLine(Userdata.current.username + "'s Server\tpvp" + (password==null?"":"\t"+password));
				string response = g_socket.readLine();
				string[] server_data = response.Split(':');
				g_socket.close();

				UnityMainThreadDispatcher.Instance().Enqueue(() => {
					JoinServer(server_data[0], int.Parse(server_data[1]));
				});
			} catch
			{
				if (g_socket != null)
					g_socket.close();
				CustomSceneManager.HideLoadingScreen();
			}
		});
		subthread.Start();
	}

	/// <summary>
	/// Closes the game socket, ignoring errors during close, and clears ip and port so no reconnect
	/// is attempted afterwards.
	/// </summary>
	public void StopHost()
	{
		try
        {
			if(gamesocket!=null)
            {
				gamesocket.close();
				gamesocket = null;
			}
		} catch
        {

        }
		port = 0;
		ip = null;

		// Outside the menu the menu scene is loaded; already in the menu, only the loading screen
		// shown by the join or host flow is hidden.
		if (SceneManager.GetActiveScene().name != "menu")
		{
			CustomSceneManager.LoadScene("menu", true, true);
		}
		else
			CustomSceneManager.HideLoadingScreen();
	}

	/// <summary>
	/// Closes the game socket when this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if(gamesocket!=null)
        {
			gamesocket.close();
		}
	}

	/// <summary>
	/// Asynchronous read callback that keeps itself going: each call takes the available packets,
	/// queues them to the main thread and starts the next read with this same callback.
	/// </summary>
	public void OnPacketReceive(IAsyncResult ar)
	{
		try
		{
			// A disconnected socket ends the loop without starting another read.
			if (!gamesocket.IsConnected)
				return;
			if (gamesocket.stream.CanRead)
			{
				// Receive is called outside the main thread, so the parsed batch is handed to the
				// dispatcher instead of touching scene objects here.
				Packet[] packets = gamesocket.Receive();
				UnityMainThreadDispatcher.Instance().Enqueue(() => {
					OnPacketReceive(packets);
				});
			}
			// The read asks for zero bytes, so the buffer is never filled; the read only arranges
			// for this callback to run again, and the data itself is taken by Receive.
			gamesocket.stream.BeginRead(new byte[TcpSocket.transmission_bits], 0, 0, new AsyncCallback(OnPacketReceive), null);
		}
		catch
		{
			//The socket was closed (left, reconnected, game over): this read ends
		}
	}

	/// <summary>
	/// Parses a vector written as "(x,y)": the first and last characters are dropped, the rest is
	/// split on commas and each part is read with invariant culture, so "(3.5,-2)" gives (3.5, -2).
	/// Extra components are ignored, and fewer than two make the indexing throw.
	/// </summary>
	public static Vector2 parseVector2(string str)
    {
		string[] vector_str = str.Substring(1, str.Length-2).Split(',');
		return new Vector2(float.Parse(vector_str[0], CultureInfo.InvariantCulture), float.Parse(vector_str[1], CultureInfo.InvariantCulture));
    }

	/// <summary>
	/// Runs on the main thread for each batch; command ids are compared in lower case, and an
	/// exception in any case leaves the method, so later packets of the same batch are not handled.
	/// </summary>
	void OnPacketReceive(Packet[] packets)
	{
		if (packets == null)
			return;
		foreach (Packet r in packets) {
			if(packetLogger)
            {
				Debug.Log(r);
            }

			// Only increases, so last_packet holds the newest timestamp even if packets arrive out
			// of order.
			if (last_packet < r.timestamp)
			{
				last_packet = r.timestamp;
			}

			switch (r.command_id.ToLower()) {
				case "chat":
                    {
						// A one-parameter chat is shown in blue with that text; a two-parameter
						// chat passes both parameters in order to the other overload; any other
						// count is ignored.
						if (r.parameter.Length != 1 && r.parameter.Length != 2)
							break;

						if (r.parameter.Length == 1)
						{
							ChatController.current.showMessage(Color.blue, r.parameter[0]);
						}
						else
						{
							ChatController.current.showMessage(r.parameter[0], r.parameter[1]);
						}

						break;
                    }
				// Marks this client as the lobby host and reveals the start button when the scene
				// has one.
				case "makehost":
					ClientController.current.isHost = true;
					if (Objects.current.start_button != null)
						Objects.current.start_button.gameObject.SetActive(true);
					break;
				case "playerid":
					// The player id is stored before requesting pack data, so later packets about
					// this player can be matched against it.
					ClientController.current.player_id = int.Parse(r.parameter[0]);
					gamesocket.Send(new Packet("requestpackdata"));
					break;
				case "playernum":
                    {
						// The target id is parsed from the parameter on every iteration; all
						// entries with that id are updated, and the local player's number is
						// copied when the id is ours.
						UserInfo[] userinfos = GameMenuController.userInfos;
						for (int i = 0; i < userinfos.Length; i++)
						{
							UserInfo userinfo = userinfos[i];
							if (userinfo.player_id == int.Parse(r.parameter[0]))
							{
								userinfo._playernum = int.Parse(r.parameter[1]);
								userinfo.updatePlayerColor();

								if (userinfo.player_id == ClientController.current.player_id)
								{
									ClientController.current.player_num = userinfo.playernum;
								}
							}
						}
						break;
                    }
				// Parameters are id, a long value, a name or card id, and three integers. If the
				// third parameter parses as an int that is a known card id, that card's name is
				// shown; otherwise the parse throws or the id is unknown, and the raw text is
				// kept.
				case "playerjoined":
                    {
						UserInfo ui = Instantiate(Objects.current.userinfo_object, Objects.current.userinfo_parent).GetComponent<UserInfo>();
						string display_name = r.parameter[2];
						try
						{
							int card_id = int.Parse(r.parameter[2]);
							if (CardManager.current.all_cards.ContainsKey(card_id))
							{
								display_name = CardManager.current.all_cards[card_id].CardName;
							}
						}
						catch
						{
						}
						ui.setClientInfo(
							int.Parse(r.parameter[0]),
							long.Parse(r.parameter[1]),
							display_name,
							int.Parse(r.parameter[3]),
							int.Parse(r.parameter[4]),
							int.Parse(r.parameter[5])
						);
						break;
                    }
				case "playerquit":
                    {
						UserInfo[] userinfos = GameMenuController.userInfos;
						for (int i = 0; i < userinfos.Length; i++)
						{
							UserInfo userinfo = userinfos[i];
							if (userinfo.player_id == int.Parse(r.parameter[0]))
							{
								// Removes every lobby entry with the quitting player's id.
								Destroy(userinfo.gameObject);
							}
						}
						break;
					}
				// Each parameter is one tab-separated client record with seven fields: the six
				// used by "playerjoined" plus a ready flag in field 6, which is set before the
				// client info.
				case "clientlist":
                    {
						string[] client_list = r.parameter;
						for (int i = 0; i < client_list.Length; i++)
						{
							string[] client = client_list[i].Split('\t');
							string display_name = client[2];
							try
							{
								int card_id = int.Parse(client[2]);
								if (CardManager.current.all_cards.ContainsKey(card_id))
								{
									display_name = CardManager.current.all_cards[card_id].CardName;
								}
							}
							catch
							{
							}
							UserInfo ui = Instantiate(Objects.current.userinfo_object, Objects.current.userinfo_parent).GetComponent<UserInfo>();
							ui.isReady = bool.Parse(client[6]);
							ui.setClientInfo(
								int.Parse(client[0]),
								long.Parse(client[1]),
								display_name,
								int.Parse(client[3]),
								int.Parse(client[4]),
								int.Parse(client[5])
							);
							// For the local player's own record, the player number and team are
							// copied into ClientController.
							if (ui.player_id == ClientController.current.player_id)
							{
								ClientController.current.player_num = ui.playernum;
								ClientController.current.myTeam = ui.team;
							}
						}
						break;
                    }
				case "readystatus":
                    {
						UserInfo[] userinfos = GameMenuController.userInfos;
						for (int i = 0; i < userinfos.Length; i++)
						{
							UserInfo userinfo = userinfos[i];
							if (userinfo.player_id == int.Parse(r.parameter[0]))
							{
								userinfo.isReady = bool.Parse(r.parameter[1]);

								// The ready button stays visible only on the local player's own
								// entry.
								userinfo.setButtonVisible(userinfo.player_id == ClientController.current.player_id);
								if (userinfo.player_id == ClientController.current.player_id)
								{
									ClientController.current.is_ready = userinfo.isReady;
								}
							}
						}
						break;
                    }
				case "displayboss":
                    {
						UserInfo[] userinfos = GameMenuController.userInfos;
						for (int i = 0; i < userinfos.Length; i++)
						{
							UserInfo userinfo = userinfos[i];
							if (userinfo.player_id == int.Parse(r.parameter[0]))
							{
								// The card is looked up through the indexer, so an unknown card id
								// throws instead of being skipped.
								Card monsterCard = CardManager.current.all_cards[int.Parse(r.parameter[1])];
								userinfo.boss_image.sprite = monsterCard.MonsterImage;
								userinfo.boss_name.text = monsterCard.CardName;
								userinfo.boss_image.enabled = true;
							}
						}
						break;
                    }
				case "readybtn":
					// The server decides whether the start button can be pressed.
					Objects.current.start_button.gameObject.GetComponent<Button>().interactable = bool.Parse(r.parameter[0]);
					break;
				case "startgame":
					// Switches from the lobby to the game panel, refreshes the resource displays
					// and loads the map with the first parameter before starting the sound.
					ChatController.current.showMessage(new Color(.8f, .8f, .8f, 1), Translator.getMiscTranslation("starting_game"));

					GameMenuController.current.updatePlayerOrderPanel();

					GameMenuController.current.lobby_panel.gameObject.SetActive(false);
					GameMenuController.current.game_panel.gameObject.SetActive(true);
					GameMenuController.current.updateBuildCreditDisplay();
					GameMenuController.current.updateEnergyDisplay();

					MapController.current.loadMapForPlayers(int.Parse(r.parameter[0]));

					GameObject.Find("Sound Source").GetComponent<AudioSource>().Play();

					break;
				case "settitle":
					// Title and subtitle come from the first two parameters.
					string title = r.parameter[0];
					string subtitle = r.parameter[1];
					GameMenuController.current.setTitle(title, subtitle);
					break;
				case "setenergy":
					// Each resource packet stores its value first and then refreshes the matching
					// display, so the display always reads the new value.
					ClientController.current.summon_energy = int.Parse(r.parameter[0]);
					GameMenuController.current.updateEnergyDisplay();
					break;
				case "setmaxenergy":
					ClientController.current.summon_energy_max = int.Parse(r.parameter[0]);
					GameMenuController.current.updateEnergyDisplay();
					break;
				case "setblocks":
					ClientController.current.build_credits = int.Parse(r.parameter[0]);
					GameMenuController.current.updateBuildCreditDisplay();
					break;
				case "setmaxblocks":
					ClientController.current.max_build_credits = int.Parse(r.parameter[0]);
					GameMenuController.current.updateBuildCreditDisplay();
					break;
				case "setspawngems":
					ClientController.current.gem_credits = int.Parse(r.parameter[0]);

					GameMenuController.current.gemCredits.setAmount(ClientController.current.gem_credits);
					break;
				case "setmaxspawngems":
					ClientController.current.max_gem_credits = int.Parse(r.parameter[0]);

					GameMenuController.current.gemCredits.setMaxAmount(ClientController.current.max_gem_credits);
					break;
				case "setphase":
					// The phase arrives as the enum member's name; the card drop panel is closed
					// on every phase change.
					GameMenuController.current.currentPlayerPhase = (Phases)Enum.Parse(typeof(Phases), r.parameter[0]);
					GameMenuController.current.displayPhase(GameMenuController.current.currentPlayerPhase);
					GameMenuController.current.dropCardPanel.gameObject.SetActive(false);
					// Placement helpers are shown only in the local player's own plan phases, and
					// removed in every other phase or on another player's turn.
					if (ClientController.isMyTurn && (GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1 || GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_2))
					{
						MapController.current.showAllPossiblePlatforms();
						MapController.current.spawnSummonPlates();
						MapController.current.showMoveableMonsters();
					}
					else
					{
						MapController.current.hideAllPossiblePlatforms();
						MapController.current.deleteSummonPlates();
						AngleCircle.removeAngleCircle();
						MapController.current.hideMoveableMonsters();
					}

					// On the local player's own draw phase the client requests the next phase by
					// itself after a short delay.
					if(GameMenuController.current.currentPlayerPhase == Phases.DRAW_PHASE && ClientController.isMyTurn)
                    {
						StartCoroutine(skipDrawPhase());
					}

					break;
				case "issingleplayer":
					ClientController.current.isSinglePlayer = true;
					break;
				case "mapsavailable":
					// The same flag controls both the map and the AI selection panels, and the AI
					// list is loaded only when it is true.
					GameMenuController.current.mapSelection.transform.parent.gameObject.SetActive(bool.Parse(r.parameter[0]));
					GameMenuController.current.aiSelection.transform.parent.gameObject.SetActive(bool.Parse(r.parameter[0]));

					if (bool.Parse(r.parameter[0]))
						StartCoroutine(GameMenuController.current.loadAis());

					break;
				case "synccards":
					CardManager.current.syncCards(r.parameter);
					break;
				case "setplayerturn":
					// Parameters are turn id, player name used as the title, and player number,
					// which also indexes team_colors to colour the title texts.
					string playerName = r.parameter[1];

					GameMenuController.current.setTitle(playerName, null);
					GameMenuController.current.currentPlayerTurn = int.Parse(r.parameter[0]);
					GameMenuController.current.currentPlayerNum = int.Parse(r.parameter[2]);
					GameMenuController.current.orderPlayerOrderPanel();
					GameMenuController.current.title_display.color = MapManager.current.team_colors[GameMenuController.current.currentPlayerNum];
					GameMenuController.current.subtitle_display.color = MapManager.current.team_colors[GameMenuController.current.currentPlayerNum];

					// Every unit's already_attacked list is cleared, so each new turn starts with
					// no recorded attacks.
					PlayerUnit[] units = FindObjectsOfType<PlayerUnit>();
					for (int i = 0; i < units.Length; i++)
					{
						units[i].already_attacked.Clear();
					}

					break;
				case "setround":
					GameMenuController.current.round = int.Parse(r.parameter[0]);
					GameMenuController.current.checkRoundEffects();
					break;
				case "buildplatform":
					// Platform packets carry the position as an "(x,y)" string.
					Vector2 buildPos = parseVector2(r.parameter[0]);
					MapController.current.buildPlatform(buildPos);
					break;
				case "destroyplatform":
					Vector2 destroyPos = parseVector2(r.parameter[0]);
					MapController.current.destroyPlatform(destroyPos);
					break;
				case "setselectedcard":
					ClientController.current._selected_card = int.Parse(r.parameter[0]);
					break;
				case "spawnunit":
					Vector2 spawnpos = parseVector2(r.parameter[0]);
					// The position is a key into map_layout, so an unknown position throws; the
					// map is regenerated after the new unit is placed.
					PlayerUnit.createUnit(int.Parse(r.parameter[2]), MapManager.current.map_layout[spawnpos], int.Parse(r.parameter[3]), bool.Parse(r.parameter[1]));
					MapController.current.generateMap();
					break;
				case "usedcard":
                    {
						// Parameters are player name, card id and effect position.
						string name = r.parameter[0];
						Card card = CardManager.current.all_cards[int.Parse(r.parameter[1])];
						Vector2 effectPos = parseVector2(r.parameter[2]);

						// Monster cards only show a notification; magic cards also leave a marker;
						// traps leave a blank marker with no notification; other card types do
						// nothing.
						if (card.cardType == CardType.MONSTER)
						{
							Notification.showNotification(int.Parse(r.parameter[1]), string.Format(Translator.getMiscTranslation("summon_message_monster"), name, card.CardName));
						}
						else if (card.cardType == CardType.MAGIC)
						{
							Notification.showNotification(int.Parse(r.parameter[1]), string.Format(Translator.getMiscTranslation("summon_message_effect"), name, card.CardName));
							// The map's 2D y coordinate becomes world z, so the marker sits on the
							// ground plane.
							GameObject cardeffect = Instantiate(Objects.current.cardEffect, new Vector3(effectPos.x, 0, effectPos.y), Objects.current.cardEffect.transform.rotation);
							cardeffect.GetComponentInChildren<SpriteRenderer>().sprite = card.MonsterImage;
							cardeffect.GetComponentInChildren<TextMesh>().text = card.attackRange == 0 ? "" : "" + card.attackRange;
							// The marker is registered to be removed at the current round plus the
							// card's attack range; in round 4 with range 2 its value is 6. A range
							// of 0 leaves the label empty.
							GameMenuController.current.removeAtRound.Add(cardeffect, GameMenuController.current.round + card.attackRange);
						}
						else if (card.cardType == CardType.TRAP)
						{
							GameObject cardeffect = Instantiate(Objects.current.cardEffect, new Vector3(effectPos.x, 0, effectPos.y), Objects.current.cardEffect.transform.rotation);
							cardeffect.GetComponentInChildren<SpriteRenderer>().sprite = card.MonsterImage;
							cardeffect.GetComponentInChildren<TextMesh>().text = "";
							// Trap markers are kept with their position so "removecardeffect" can
							// find them later.
							GameMenuController.current.trap_effects.Add(cardeffect, effectPos);
						}
						break;
                    }
				case "trapactivated":
                    {
						string name = r.parameter[0];
						Card card = CardManager.current.all_cards[int.Parse(r.parameter[1])];
						Vector2 effectPos = parseVector2(r.parameter[2]);

						// The format arguments here are the card name then the player name, the
						// opposite order to the summon messages.
						Notification.showNotification(int.Parse(r.parameter[1]), string.Format(Translator.getMiscTranslation("trap_triggered"), card.CardName, name));

						GameObject cardeffect = Instantiate(Objects.current.cardEffect, new Vector3(effectPos.x, 0, effectPos.y), Objects.current.cardEffect.transform.rotation);
						cardeffect.GetComponentInChildren<SpriteRenderer>().sprite = card.MonsterImage;
						cardeffect.GetComponentInChildren<TextMesh>().text = card.attackRange == 0 ? "" : "" + card.attackRange;
						GameMenuController.current.removeAtRound.Add(cardeffect, GameMenuController.current.round + card.attackRange);
						break;
                    }
				case "removecardeffect":
					Vector2 trapPos = parseVector2(r.parameter[0]);
					// Matches are collected first and removed afterwards, because removing
					// dictionary entries inside the foreach would throw an
					// InvalidOperationException. Positions must match exactly.
					List<GameObject> removed = new List<GameObject>();

					foreach (KeyValuePair<GameObject, Vector2> effect in GameMenuController.current.trap_effects)
					{
						if (effect.Value.Equals(trapPos))
						{
							Destroy(effect.Key);
							removed.Add(effect.Key);
						}
					}

					foreach (GameObject trap in removed)
					{
						GameMenuController.current.trap_effects.Remove(trap);
					}
					break;
				case "updateunit":
					Vector2 canMovePos = parseVector2(r.parameter[0]);
					// getByPos is used without a null check, so the unit is expected to exist at
					// that position.
					PlayerUnit updatedUnit = PlayerUnit.getByPos(canMovePos);

					updatedUnit.canMoveIn = byte.Parse(r.parameter[1]);
					break;
				case "overridevalue":
					Vector2 overridePos = parseVector2(r.parameter[0]);
					PlayerUnit overriddenUnit = PlayerUnit.getByPos(overridePos);

					overriddenUnit.overrideValue(r.parameter[1], int.Parse(r.parameter[2]));
					break;
				case "moveunit":
					Vector2 currentPos = parseVector2(r.parameter[0]);
					Vector2 targetPos = parseVector2(r.parameter[1]);

					// After a move the map is regenerated, and summon plates are rebuilt during
					// the local player's own plan phases.
					PlayerUnit.getByPos(currentPos).movePlayer(targetPos);
					MapController.current.generateMap();
					if (ClientController.isMyTurn && (GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1 || GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_2))
					{
						MapController.current.spawnSummonPlates();
					}
					break;
				case "playattackeffect":
					Vector2 attackerPos = parseVector2(r.parameter[0]);
					// The angle uses invariant culture like the vector parser; a missing attacker
					// just skips the effect.
					float attackAngle = float.Parse(r.parameter[1], CultureInfo.InvariantCulture);

					PlayerUnit attacker = PlayerUnit.getByPos(attackerPos);
					if (attacker != null)
					{
						ClientController.current.spawnAttackEffect(attacker.transform.position, attacker.unit_id, attackAngle);
					}
					break;
				case "killunit":
					Vector2 killedPos = parseVector2(r.parameter[0]);

					PlayerUnit killedUnit = PlayerUnit.getByPos(killedPos);
					// Losing a main unit hides that player's entry in the player list, which is
					// indexed by owning player.
					if (killedUnit.mainUnit)
					{
						GameMenuController.current.playerList[killedUnit.owning_player].gameObject.SetActive(false);
					}

					// The dying effect takes the team colour, then the unit is destroyed.
					ClientController.current.spawnDyingUnit(killedUnit.transform.position, MapManager.current.team_colors[killedUnit.owning_player], killedUnit.unit_id);
					Destroy(killedUnit.gameObject);
					break;
				case "youlost":
					// Clears the hand and hides the card, build credit and energy UI for the
					// losing player.
					ClientController.current.cards.Clear();
					CardManager.current.cardPanel.gameObject.SetActive(false);
					GameMenuController.current.build_credits_text.transform.parent.gameObject.SetActive(false);
					GameMenuController.current.energyBar.gameObject.SetActive(false);
					break;
				case "decklist":
                    {
						// Existing entries are destroyed first, so a repeated deck list replaces
						// the old one.
						foreach (Transform t in Objects.current.deckEntry_parent.transform)
						{
							Destroy(t.gameObject);
						}
						var first = true;
						string[] decklist = r.parameter;
						for (int i = 0; i < decklist.Length; i++)
						{
							string one_deck = decklist[i];
							// Each record is "index\tname" with an optional third field holding a
							// card id, which defaults to 0 when absent.
							string[] splits = one_deck.Split('\t');
							int card_id = 0;
							if (splits.Length > 2)
							{
								card_id = int.Parse(splits[2]);
							}

							// The first record's name is shown as the selected deck until the
							// player picks another one.
							if (first)
							{
								GameMenuController.current.selectedDeckName.text = splits[1];
								first = false;
							}

							GameObject deckentry = Instantiate(Objects.current.deckEntry_object, Objects.current.deckEntry_parent);
							deckentry.GetComponentInChildren<Text>().text = splits[1];
							// The second Image in the entry receives the card image.
							deckentry.GetComponentsInChildren<Image>()[1].sprite = CardManager.current.all_cards[card_id].MonsterImage;
							// splits is declared inside the loop body, so each button's handler
							// keeps its own record.
							deckentry.GetComponentInChildren<Button>().onClick.AddListener(() =>
							{
								GameMenuController.current.selectedDeckIndexChanged(int.Parse(splits[0]));
								GameMenuController.current.closeDeckSelection();
								GameMenuController.current.selectedDeckName.text = splits[1];
							});
						}
						break;
                    }
				case "bosshealth":
					{
						PlayerUnit[] allUnits = FindObjectsOfType<PlayerUnit>();

						for (int i = 0; i < allUnits.Length; i++)
						{
							PlayerUnit unit = allUnits[i];
							// Sets the health of each main unit owned by the given player.
							if (unit.mainUnit && unit.owning_player == int.Parse(r.parameter[0]))
							{
								unit.GetComponentInChildren<BossLife>().setHealth(int.Parse(r.parameter[1]));
							}
						}
					}
					break;
				case "end_win":
					GameMenuController.current.game_panel.gameObject.SetActive(false);
					GameMenuController.current.end_panel.gameObject.SetActive(true);
					GameMenuController.current.end_panel.Find("Win").gameObject.SetActive(true);
					GameMenuController.current.end_panel.GetComponentInChildren<AnimatedText>().setText(string.Format(Translator.getMiscTranslation("game_end_win"), r.parameter[0]));

					// The chat is opened when it is hidden at the end of a game.
					if (!GameMenuController.current.chatbox_panel.gameObject.activeSelf)
					{
						GameMenuController.current.toggleChat();
					}
					break;
				case "end_draw":
					GameMenuController.current.game_panel.gameObject.SetActive(false);
					GameMenuController.current.end_panel.gameObject.SetActive(true);
					GameMenuController.current.end_panel.Find("Win").gameObject.SetActive(false);
					GameMenuController.current.end_panel.GetComponentInChildren<AnimatedText>().setText(Translator.getMiscTranslation("game_end_draw"));
					if (!GameMenuController.current.chatbox_panel.gameObject.activeSelf)
					{
						GameMenuController.current.toggleChat();
					}
					break;
				case "showunlock":
					int new_level = int.Parse(r.parameter[0]);
					// Only the text "1" marks an AI unlock; any other value means false.
					bool isAI = r.parameter[1] == "1";
					int id = int.Parse(r.parameter[2]);
					GameMenuController.current.showUnlockedScreen(new_level, isAI, id);
					break;
				case "mapchange":
					// The parameters are joined with newlines to rebuild the map text, which is
					// loaded in a coroutine.
					StartCoroutine(MapManager.current.loadMap(string.Join("\n", r.parameter)));
					break;
				case "reconnect_key":
					// Stored for ReconnectWithSessionKey.
					GameMenuController.current.reconnect_key = r.parameter[0];
					break;
				case "teamchange":
                    {
						UserInfo[] userinfos = GameMenuController.userInfos;
						for (int i = 0; i < userinfos.Length; i++)
						{
							UserInfo userinfo = userinfos[i];
							// All matching entries get the new team, and the local player's team
							// is copied into ClientController.
							if (userinfo.player_id == int.Parse(r.parameter[0]))
							{
								userinfo._team = int.Parse(r.parameter[1]);
								userinfo.updateTeam();

								if (userinfo.player_id == ClientController.current.player_id)
								{
									ClientController.current.myTeam = userinfo.team;
								}
							}
						}
						break;
                    }
				case "unithealth":
					Vector2 unitPos = parseVector2(r.parameter[0]);
					PlayerUnit changedUnit = PlayerUnit.getByPos(unitPos);

					// Health updates for a position with no unit are ignored.
					if(changedUnit!=null)
                    {
						changedUnit.updateHealth(int.Parse(r.parameter[1]));
					}
					break;
				case "setplatformowner":
					Vector2 platform_pos = parseVector2(r.parameter[0]);
					int player_id = int.Parse(r.parameter[1]);
					// The platform is looked up by position; a negative owner id means uncaptured
					// and resets both the sprite and the first material to white, while any other
					// id is used as an index into team_colors.
					Platform platform = MapManager.current.map_layout[platform_pos];
					platform.captured_by_player = player_id;

					if (platform.captured_by_player >= 0)
					{
						platform.gameObject.GetComponentInChildren<SpriteRenderer>().color = MapManager.current.team_colors[platform.captured_by_player];
						platform.GetComponent<MeshRenderer>().materials[0].color = MapManager.current.team_colors[platform.captured_by_player];
					}
					else
					{
						platform.gameObject.GetComponentInChildren<SpriteRenderer>().color = Color.white;
						platform.GetComponent<MeshRenderer>().materials[0].color = Color.white;
					}

					break;
				case "givecredits":
					// Shows the received amount with a leading "+" and reveals its panel.
					GameMenuController.current.received_coins_display.text = "+ " + r.parameter[0];
					GameMenuController.current.received_coins_display.transform.parent.gameObject.SetActive(true);
					break;
				case "reaction":
                    {
						PlayerUnit[] allUnits = FindObjectsOfType<PlayerUnit>();

						for (int i = 0; i < allUnits.Length; i++)
						{
							PlayerUnit unit = allUnits[i];
							// The bubble goes on the first main unit of the given player; the
							// inner break leaves only the unit loop.
							if (unit.mainUnit && unit.owning_player == int.Parse(r.parameter[0]))
							{
								GameObject react = Instantiate(GameMenuController.current.reactionBubblePrefab);
								try
								{
									react.AddComponent<DestroyAfter>().time_to_destroy = 5;
									react.transform.position = unit.transform.position + Vector3.up;
									// The reaction text comes from the "reaction" translation
									// section, keyed by the lower-cased second parameter.
									react.GetComponentInChildren<TextMeshProUGUI>().SetText(Translator.getTranslationSection("reaction", r.parameter[1].ToLower()));
								}
								catch(Exception e)
								{
									// If setting up the bubble fails it is destroyed and the
									// exception is logged instead of leaving a broken bubble
									// behind.
									Destroy(react);
									Debug.LogException(e);
								}
								break;
							}
						}
						break;
                    }
				case "toomuchcardsinhand":
                    {
						// The excess is hand size minus the limit; 8 cards with a limit of 7 gives
						// 1 and the singular text, while 9 cards gives 2 and the plural text. The
						// panel is closed again by the next "setphase".
						int maxCards = int.Parse(r.parameter[0]);
						GameMenuController.current.maxCards = maxCards;
						if(ClientController.current.cards.Count-maxCards==1)
                        {
							GameMenuController.current.dropCardText.text = string.Format(Translator.getMiscTranslation("card_hand_limit_reached.single"), ClientController.current.cards.Count - maxCards);
						} else
                        {
							GameMenuController.current.dropCardText.text = string.Format(Translator.getMiscTranslation("card_hand_limit_reached.multiple"), ClientController.current.cards.Count - maxCards);
						}
						GameMenuController.current.dropCardPanel.gameObject.SetActive(true);
                    }
					break;
				default:
					// Unknown command ids are only logged, so new server commands do not stop the
					// batch.
					Debug.Log("Unknown Packet "+r.command_id);
					break;
			}
		}
	}

	/// <summary>
	/// Does nothing when there is no stored session; otherwise it replaces the old connection,
	/// starts the read loop on the new socket before sending anything, then sends the reconnect key
	/// and the newest packet timestamp separated by a tab.
	/// </summary>
	public void ReconnectWithSessionKey()
    {
		if (ip == null)
			return;

		gamesocket.client.Close();
		gamesocket = new TcpSocket(ip, port);
		gamesocket.stream.BeginRead(new byte[TcpSocket.transmission_bits], 0, 0, new AsyncCallback(OnPacketReceive), null);
		gamesocket.writeLine(GameMenuController.current.reconnect_key + "\t" + last_packet);
	}

	/// <summary>
	/// Waits one second and checks again that it is still the local player's turn, since the turn
	/// can change during the wait; the request names the draw phase.
	/// </summary>
	public IEnumerator skipDrawPhase()
	{
		yield return new WaitForSeconds(1);
		if (ClientController.isMyTurn)
        {
			GameMenuController.current.RequestNextTurnIfPhase((int)Phases.DRAW_PHASE);
		}
    }
}
