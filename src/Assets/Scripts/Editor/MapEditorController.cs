/*
 * Drives a grid-based map editor: it builds a width-by-height grid of EditorPlatform tiles, lets
 * the user paint team states and leader spawns on them with mouse or touch, and switches between
 * map, terrain and object tools. Maps are saved to and loaded from JSON files under the relative
 * "maps" folder, or passed as strings through a web share endpoint. saveMap checks the player
 * setup and serialises settings, objects, tiles and the LowPolyEditor height and colour textures.
 * loadMap reverses this as a coroutine: it rebuilds the grid through GenerateMap before matching
 * tiles and spawning objects, then builds terrain and switches to the map tool. Most public
 * methods are panel toggles that first close the other panels through hideAllPanels.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static StandardShaderUtils;

/// <summary>
/// Single scene instance reached through current; holds the editor state that the UI callbacks and
/// Update read and change.
/// </summary>
public class MapEditorController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the first instance.
	/// </summary>
	public static MapEditorController current;


	/// <summary>
	/// While true, Update does no painting; the map tool clears it, and the terrain and object
	/// tools set it.
	/// </summary>
	public bool viewOnly = true;
	/// <summary>
	/// State written onto a tile by a left click; also picks which team's leader spawn a normal
	/// click moves.
	/// </summary>
	public PlatformState currentBuildState = PlatformState.B;
	/// <summary>
	/// Rebuilt by GenerateMap, so its order and contents follow the current width and height.
	/// </summary>
	public List<EditorPlatform> platforms = new List<EditorPlatform>();
	private int width;
	private int height;
	private int border;
	public int skybox = 1;
	/// <summary>
	/// Set by any tile edit and cleared after a save or load; showCreatePanel asks for confirmation
	/// while it is true.
	/// </summary>
	public bool hasChangedSomething;

	public Transform mapHolder;
	public Transform loadingPanel;
	public GameObject mapEntryToLoad;
	public Transform mapEntryList;

	public Transform savingPanel;
	public Transform deletePanel;
	public Transform newOverridePanel;
	public Transform overrideWithLoadPanel;
	public Transform createPanel;
	public Transform pausePanel;

	public GameObject platformPrefab;
	public Material emptyField;
	public Material playerBase;
	public Material buildField;
	public Material decoField;

	public Transform mapObjectParent;
	public GameObject crownObject;
	public GameObject flagObject;

	public Text errorText;
	public Text successText;
	public Text mapNameDisplay;
	public InputField mapNameField;
	public InputField editMapNameField;
	public Slider widthSlider;
	public Slider heightSlider;
	public Slider borderSlider;
	public Transform borderPreview;

	public LowPolyEditor detailedMap;

	public Transform terrainTool;
	public Transform terrainToolPanel;

	public Transform mapTool;
	public Transform mapToolPanel;

	public Transform objectTool;
	public Transform objectToolPanel;
	public Transform mapSettingsPanel;

	public Slider sliderToolStrength;
	public Slider sliderToolSize;

	public Slider sliderMaxHeight;

	public Color[] team_colors;

	public Transform sharePanel;
	public Transform shareConfirm;
	public Transform shareInProgress;
	public Transform shareCompleted;

	public InputField shareCode;


	public InputField maxEnergy;
	public InputField energyPerRound;
	public InputField maxBuildCredits;
	public InputField buildCreditsPerRound;
	public InputField cardStartAmount;
	public InputField maxCardsInHand;
	public InputField drawCardsPerRound;
	public Slider maxSpawnGems;

	public Slider valueR, valueG, valueB;
	public Image displayColor;

	/// <summary>
	/// Relative folder for map files; the path trimming elsewhere assumes paths start with this
	/// plus one separator.
	/// </summary>
	private string map_dir = "maps";
	/// <summary>
	/// Path chosen in showDeleteConfirmDialog and removed by ConfirmDelete.
	/// </summary>
	private string map_to_delete = "";



    /// <summary>
    /// Keeps only the first controller: a later copy destroys its own GameObject before touching
    /// any state.
    /// </summary>
    void Awake()
    {
		if( MapEditorController.current != null )
		{
			Destroy( this.gameObject );
			return;
		}

		current = this;

		detailedMap.gameObject.SetActive( false );
		borderPreview.gameObject.SetActive( false );
		mapSettingsPanel.gameObject.SetActive( false );
		hideToolPanels();
		hideAllPanels();

		// Mirrors the edited name into the header once editing ends.
		editMapNameField.onEndEdit.AddListener( (string newName) =>
		{
			mapNameDisplay.text = editMapNameField.text;
		});
    }


	/// <summary>
	/// Destroys all objects and tiles and, unless width or height is zero, creates a fresh
	/// width-by-height grid centred on the holder. Destroy is deferred by Unity, so the platforms
	/// list is cleared at once to keep it from pointing at dying tiles.
	/// </summary>
	void GenerateMap()
	{
		foreach( Transform o in mapObjectParent.transform )
		{
			Destroy( o.gameObject );
		}
		foreach( Transform o in mapHolder )
		{
			Destroy( o.gameObject );
		}
		platforms.Clear();

		// A zero size is how hideCreatePanel clears the grid and its preview.
		if( width == 0 || height == 0 )
		{
			borderPreview.gameObject.SetActive( false );
			return;
		}
		else
		{
			borderPreview.gameObject.SetActive( true );
		}


		// Odd sizes put the extra cell on the positive side: width 5 gives min 2, max 3, so x runs
		// -2..2; width 4 gives x from -2 to 1.
		int min_x = width/2;
		int max_x = (width/2)+(width%2);

		int min_z = height/2;
		int max_z = (height/2)+(height%2);


		for( int x = -min_x; x < max_x; x++ )
		{
			for( int z = -min_z; z < max_z; z++ )
			{
				GameObject platformClone = Instantiate( platformPrefab, mapHolder );
				platformClone.transform.localPosition = new Vector3( x,0, z);

				platforms.Add( platformClone.GetComponent<EditorPlatform>() );
			}
		}
		// Preview scale is a tenth of size plus border per axis; width 21 with border 10 gives
		// 3.1.
		borderPreview.transform.localScale = new Vector3( width/10f+border/10f, 0, height/10f+border/10f);
	}

	void OnGUI()
	{

	}

	
	/// <summary>
	/// Reads the create-panel sliders and rebuilds the preview grid at once, so the grid follows
	/// the sliders.
	/// </summary>
	public void updatedCreateMapValues()
	{
		width = (int)this.widthSlider.value;
		height = (int)this.heightSlider.value;
		border = (int)this.borderSlider.value;
		borderPreview.transform.localScale = new Vector3( width/10f+border/10f, 0, height/10f+border/10f);

		GenerateMap();
	}


	/// <summary>
	/// Focus of the share code field in the previous frame.
	/// </summary>
	bool wasShareCodeFocused;
    // Update is called once per frame
    void Update()
    {
		// Uses last frame's focus, read before it is updated below, so a Return pressed in the
		// frame the field loses focus still starts the load.
		if( wasShareCodeFocused && shareCode.text != "" && Input.GetKeyDown(KeyCode.Return) )
		{
			loadFromShareCode();
		}
		wasShareCodeFocused = shareCode.isFocused;


		if( viewOnly )
			return;

		// Paints the tile under the pointer with currentBuildState each frame the left button is
		// held or a normal click occurs, unless the pointer is over a menu item.
		if( TouchHelper.isNormalClick || Input.GetMouseButton( 0 ) )	
		{
			if( !TouchHelper.isOverMenuItem )
			{
				RaycastHit hit;
				bool rayHit = Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit );
				if( rayHit )
				{
					EditorPlatform platform = hit.transform.gameObject.GetComponent<EditorPlatform>();

					if( platform != null )
					{
						platform.platformState = currentBuildState;
						platform.UpdateBlock();
						this.hasChangedSomething = true;
					}
				}
			}
		}


		// On a normal click the block above has just painted the same tile, so its state matches
		// and the click also makes it the leader spawn. Earlier spawns with that state are cleared
		// first, so each state keeps at most one.
		if( TouchHelper.isNormalClick && !TouchHelper.isOverMenuItem )
		{
			RaycastHit hit;
			bool rayHit = Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit );
			if( rayHit )
			{
				EditorPlatform platform = hit.transform.gameObject.GetComponent<EditorPlatform>();

				if( platform != null && platform.platformState == currentBuildState)
				{
					foreach( EditorPlatform p in platforms )
					{
						if( p.platformState == currentBuildState && p.isLeaderSpawn )
						{
							p.isLeaderSpawn = false;
							p.UpdateBlock();
						}
					}

					platform.isLeaderSpawn = true;
					platform.UpdateBlock();
					// Clears an earlier "set a start point" error now that a start exists.
					showError("");
					this.hasChangedSomething = true;
				}
			}
		}

		// Right mouse button erases a tile back to UB; skipped while any touch is active.
		if( Input.GetMouseButton( 1 ) && !TouchHelper.isOverMenuItem && Input.touchCount == 0 )
		{
			RaycastHit hit;
			bool rayHit = Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit );
			if( rayHit )
			{
				EditorPlatform platform = hit.transform.gameObject.GetComponent<EditorPlatform>();

				if( platform != null )
				{
					platform.platformState = PlatformState.UB;
					platform.UpdateBlock();
					this.hasChangedSomething = true;
				}
			}
		}
    }

	/// <summary>
	/// Saves to file and discards the returned string.
	/// </summary>
	public void saveMap ( bool forceSave )
	{
		saveMap(forceSave, false);
	}
	/// <summary>
	/// Validates and serialises the map to JSON. Returns the JSON string, or null when a check
	/// fails or the file exists and forceSave is false. With codeOnly it returns the JSON before
	/// any file step, which startShareMap uses.
	/// </summary>
	public string saveMap ( bool forceSave, bool codeOnly = false )
	{
		showError("");

		bool hasPlayer1 = false;
		bool hasPlayer2 = false;
		bool hasPlayer3 = false;
		bool hasPlayer4 = false;

		bool hasStart1 = false;
		bool hasStart2 = false;
		bool hasStart3 = false;
		bool hasStart4 = false;

		JSONObject field = new JSONObject( JSONObject.Type.OBJECT );
		field.AddField("map_version", 1f ); //editor version
		field.AddField("name", editMapNameField.text) ;//map name
		field.AddField("width", width );
		field.AddField("height", height );
		field.AddField("border", border );

		// Empty settings fields are filled with defaults and written back into the inputs, so the
		// saved values and the UI agree.
		if( maxEnergy.text.Length == 0 )
			maxEnergy.text = "1000";

		if( energyPerRound.text.Length == 0 )
			energyPerRound.text = "200";

		if( maxBuildCredits.text.Length == 0 )
			maxBuildCredits.text = "5";

		if( buildCreditsPerRound.text.Length == 0 )
			buildCreditsPerRound.text = "5\n4\n3\n2\n1";

		if( maxCardsInHand.text.Length == 0 )
			maxCardsInHand.text = "8";

		if( drawCardsPerRound.text.Length == 0 )
			drawCardsPerRound.text = "1";

		if( cardStartAmount.text.Length == 0 )
			cardStartAmount.text = "6";



		field.AddField("max_energy", maxEnergy.text );
		field.AddField("energy_per_round", energyPerRound.text );
		field.AddField("max_build_credits", maxBuildCredits.text );
		// Multi-line inputs are stored one per line in the UI and comma-joined in the file;
		// "5\n4\n3\n2\n1" becomes "5,4,3,2,1". loadMap turns commas back into line breaks.
		field.AddField("build_credtis_per_round", buildCreditsPerRound.text.Replace("\n",",").Replace("\r","") );
		field.AddField("max_gem_credits", maxSpawnGems.value.ToString() );
		field.AddField("max_cards_in_hand", maxCardsInHand.text );
		field.AddField("draw_cards_per_round", drawCardsPerRound.text.Replace("\n",",").Replace("\r","") );
		field.AddField("cards_at_start", cardStartAmount.text );
		field.AddField("skybox", skybox );

		JSONObject object_array = new JSONObject( JSONObject.Type.ARRAY );
		field.AddField("objects", object_array );
		foreach(MapObject mapObject in mapObjectParent.GetComponentsInChildren<MapObject>() )
		{
			// Each object is keyed by its GameObject name with value "x y z rx ry rz" in world
			// space, plus an RRGGBB hex colour only when it is not white.
			object_array.AddField( mapObject.gameObject.name, mapObject.transform.position.x + " " + mapObject.transform.position.y + " " + mapObject.transform.position.z + " " + mapObject.transform.eulerAngles.x + " " + mapObject.transform.eulerAngles.y + " " + mapObject.transform.eulerAngles.z + (mapObject.GetColor() != Color.white?" "+ColorUtility.ToHtmlStringRGB(mapObject.GetColor()) : "") );
		}


		// Only painted tiles are written, keyed "x,z" by world position, with value the state name
		// plus a tab and "1" for a leader spawn, e.g. "P1B\t1".
		JSONObject platform_array = new JSONObject( JSONObject.Type.ARRAY );
		field.AddField("platforms", platform_array );
		foreach( EditorPlatform platform in platforms )
		{
			if( platform.platformState != PlatformState.UB )
			{
				platform_array.AddField( platform.transform.position.x + "," + platform.transform.position.z, platform.platformState.ToString()+( platform.isLeaderSpawn ? "\t1" : "") );

				if( platform.platformState == PlatformState.P1B )
				{
					hasPlayer1 = true;
					if( platform.isLeaderSpawn )
						hasStart1 = true;
				}
				else if( platform.platformState == PlatformState.P2B )
				{
					hasPlayer2 = true;
					if( platform.isLeaderSpawn )
						hasStart2 = true;
				}
				else if( platform.platformState == PlatformState.P3B )
				{
					hasPlayer3 = true;
					if( platform.isLeaderSpawn )
						hasStart3 = true;
				}
				else if( platform.platformState == PlatformState.P4B )
				{
					hasPlayer4 = true;
					if( platform.isLeaderSpawn )
						hasStart4 = true;
				}
			}
		}

		// Each team with at least one base tile must have its leader spawn; the first failing team
		// stops the save with an error.
		if( hasPlayer1 && !hasStart1 )
		{
			showError("Please set a start point for player 1.");
			return null;
		}

		if( hasPlayer2 && !hasStart2 )
		{
			showError("Please set a start point for player 2.");
			return null;
		}

		if( hasPlayer3 && !hasStart3)
		{
			showError("Please set a start point for player 3.");
			return null;
		}

		if( hasPlayer4 && !hasStart4 )
		{
			showError("Please set a start point for player 4.");
			return null;
		}

		// At least two of the four teams must own tiles.
		if( (hasPlayer1?1:0) + (hasPlayer2?1:0) + (hasPlayer3?1:0) + (hasPlayer4?1:0) < 2 )
		{
			showError("Please add at least 2 players.");
			return null;
		}

		// Terrain height and colour textures are stored as base64 PNG, decoded again by loadMap.
		field.AddField( "map", System.Convert.ToBase64String(detailedMap.heightmap.EncodeToPNG()) );
		field.AddField( "color_map", System.Convert.ToBase64String(detailedMap.colormap.EncodeToPNG()) );

		if( !System.IO.Directory.Exists( map_dir ) )
		{
			System.IO.Directory.CreateDirectory( map_dir );
		}

		string map_str = field.Print( true );
		if( codeOnly )
			return map_str;

		// File name comes from the edited map name; the ".map" extension is what showLoadingPanel
		// lists.
		string new_path = map_dir + "/" + editMapNameField.text + ".map";
		
		if( File.Exists( new_path ) )
		{
			// Without force, an existing file leaves the disk untouched and opens the saving panel
			// for the user to confirm.
			if( !forceSave )
			{
				showSavingPanel();
				return null;
			}
			else
			{
				File.Delete( new_path );
			}
		}

		File.WriteAllLines( new_path, map_str.Split( '\n' ));

		hasChangedSomething = false;
		showSuccess( mapNameDisplay.text + " has been saved!" );
		hideSavingPanel();
		return map_str;
	}

	/// <summary>
	/// Coroutine loading a map from a file path, or from a JSON string when is_code is true. JSON
	/// input restores settings, tiles, objects and textures; other input is read as lines of
	/// tab-separated tiles on a fixed 21 by 21 grid. It finishes by building terrain and entering
	/// the map tool.
	/// </summary>
	public IEnumerator loadMap( string map, bool is_code = false )
	{
		string mapname = "No name loaded";
		string filename = "";

		if( !is_code )
		{
			// Strips the folder and the four-character ".map" suffix: "maps/castle.map" gives
			// "castle".
			filename = map.Substring( map_dir.Length+1 );
			filename = filename.Substring( 0, filename.Length - 4 );
		}


		string map_str = is_code ? map : System.IO.File.ReadAllText( map );

		JSONObject field = new JSONObject( map_str );
		string tempStr = "";
		if( field.type == JSONObject.Type.OBJECT )
		{
			field.GetField( out mapname, "name", mapname );

			// Width falls back to 21, while height and border keep their current values when
			// missing.
			field.GetField( out width, "width", 21 );
			field.GetField( out height, "height", height );
			field.GetField( out border, "border", border );

			string tempString = "";

			field.GetField( out tempString, "max_energy", "1000" );
			maxEnergy.text = tempString;

			field.GetField( out tempString, "energy_per_round", "200" );
			energyPerRound.text = tempString;

			field.GetField( out tempString, "max_build_credits", "5" );
			maxBuildCredits.text = tempString;

			field.GetField( out tempString, "build_credtis_per_round", "5\n4\n3\n2\n1" );
			buildCreditsPerRound.text = tempString.Replace(",", "\n");

			field.GetField( out tempString, "max_gem_credits", "10" );
			// int.Parse throws if the stored gem count is not a whole number.
			maxSpawnGems.value = int.Parse( tempString );

			field.GetField( out tempString, "cards_at_start", "6" );
			cardStartAmount.text = tempString;

			field.GetField( out tempString, "max_cards_in_hand", "8" );
			maxCardsInHand.text = tempString;

			field.GetField( out tempString, "draw_cards_per_round", "1" );
			drawCardsPerRound.text = tempString.Replace(",", "\n");

			field.GetField( out skybox, "skybox", 1 );
			setSkybox( skybox );

			// Grid must be rebuilt with the loaded size before tiles can be matched to it; this
			// also clears old objects before new ones spawn.
			GenerateMap();


			JSONObject platform_array = field.GetField( "platforms" );
			foreach( string key in platform_array.keys )
			{
				string[] pos = key.Split( ',' );
				if( pos.Length == 2 )
				{
					// Keys are "x,z"; entries with another number of parts are skipped.
					Vector2 platform_pos = new Vector2( int.Parse(pos[0]),int.Parse(pos[1]) );

					platform_array.GetField( out tempStr, key, "UB" );
					foreach( EditorPlatform platform in platforms )
					{
						// Matched against world positions, as saved, so tiles line up only while
						// mapHolder sits where it did at save time.
						if( platform.transform.position.x == platform_pos.x && platform.transform.position.z == platform_pos.y )
						{
							// Rebuilds the legacy line form "x,z\tSTATE[\t1]" so FromString
							// handles both formats alike.
							platform.FromString( key + "\t" + tempStr );
						}
					}
				}
			}



			JSONObject object_array = field.GetField( "objects" );
			if( object_array != null )
			{
				for( int i = 0; i < object_array.Count; i ++ )
				{
					string str = object_array.list[i].str;
					string obj_name = object_array.keys[i];
					// Both '.' and ',' become the current culture's decimal separator because
					// float.Parse follows that culture; "1.5" parses on systems using either
					// separator.
					string[] parameters = str.Replace( ".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator ).Replace( ",", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator ).Split( ' ' );
					Color color = Color.white;
					if( parameters.Length > 6 )
					{
						// Seventh part, if present, is a hex colour without '#'; white is kept if
						// parsing fails.
						ColorUtility.TryParseHtmlString("#"+parameters[6], out color );
					}
					StartCoroutine( MapObjects.current.SpawnObject( obj_name, new Vector3( float.Parse(parameters[0]), float.Parse(parameters[1]), float.Parse(parameters[2])), new Vector3( float.Parse(parameters[3]), float.Parse(parameters[4]), float.Parse(parameters[5])), color ) );
					// Objects spawn one per frame end rather than all in one frame.
					yield return new WaitForEndOfFrame();
				}
			}

			field.GetField( out tempStr, "map", "" );
			if( tempStr.Length > 0 )
			{
				// LoadImage resizes the 1x1 texture to the PNG's size; a missing entry leaves a
				// blank 1x1 texture.
				detailedMap.heightmap = new Texture2D( 1,1 );
				detailedMap.heightmap.LoadImage( System.Convert.FromBase64String( tempStr) );
				detailedMap.heightmap.Apply();
			}
			else
			{
				detailedMap.heightmap = new Texture2D( 1,1 );
			}

			field.GetField( out tempStr, "color_map", "" );
			if( tempStr.Length > 0 )
			{
				detailedMap.colormap = new Texture2D( 1,1 );
				detailedMap.colormap.LoadImage( System.Convert.FromBase64String( tempStr) );
				detailedMap.colormap.Apply();
			}
			else
			{
				detailedMap.colormap = new Texture2D( 1,1 );
			}
		}
		else
		{
			// Line format has no size data, so a 21 by 21 grid with border 10 is assumed.
			width = 21;
			height = 21;
			border = 10;
			GenerateMap();

			string[] lines = System.IO.File.ReadAllLines( map );
			foreach( string line in lines )
			{
				string[] lineFields = line.Split( '\t' ); 
				// Lines without a tab are ignored; the full line is passed to FromString.
				if( lineFields.Length > 1 )
				{
					lineFields = lineFields[0].Split(',');
					Vector2 platform_pos = new Vector2( int.Parse(lineFields[0]),int.Parse(lineFields[1]) );
				
					foreach( EditorPlatform platform in platforms )
					{
						if( platform.transform.position.x == platform_pos.x && platform.transform.position.z == platform_pos.y )
						{
							platform.FromString( line );
						}
					}
				}
			}

			mapname = map.Substring( map_dir.Length + 1);
			mapname = mapname.Substring( 0, mapname.Length - 4 );

			detailedMap.heightmap = new Texture2D( 1, 1 );
			detailedMap.colormap = new Texture2D( 1, 1 );
		}


		// Waits a frame before filling name fields and building terrain.
		yield return new WaitForEndOfFrame();

		if( is_code )
		{
			// File loads show the file name in the name field; share-code loads show the stored
			// map name.
			mapNameField.text = mapname;
		}
		else
		{
			mapNameField.text = filename;
		}
		mapNameDisplay.text = mapname;
		editMapNameField.text  = mapname;

		
		editMapNameField.interactable = true;
		// Name is fixed once a map is open; only the edit field stays editable.
		mapNameField.interactable = false;
		hasChangedSomething = false;

		viewOnly = false;
		borderPreview.gameObject.SetActive( false );
		hideLoadingPanel();
		makeTerrain();

		useMapTool();
	}




	/// <summary>
	/// Error and success texts clear each other, so only one message shows at a time.
	/// </summary>
	public void showError( string msg )
	{
		successText.text = "";
		errorText.text = msg;
	}

	public void showSuccess( string msg)
	{
		successText.text = msg;
		errorText.text = "";
	}

	/// <summary>
	/// Rebuilds the list of .map files in the folder, creating the folder if it does not exist.
	/// </summary>
	public void showLoadingPanel()
	{
		hideAllPanels();

		if( !System.IO.Directory.Exists( map_dir ) )
		{
			System.IO.Directory.CreateDirectory( map_dir );
		}

		loadingPanel.gameObject.SetActive( true );

		foreach( Transform child in mapEntryList )
		{
			Destroy(child.gameObject );
		}



		string[] fileEntries = System.IO.Directory.GetFiles(map_dir, "*.map", SearchOption.TopDirectoryOnly);
		foreach (string file in fileEntries)
		{
			string filename = file.Substring( map_dir.Length+1 );
			filename = filename.Substring( 0, filename.Length - 4 );
			GameObject mapEntry = Instantiate( mapEntryToLoad, mapEntryList );
			mapEntry.GetComponentInChildren<Text>().text = filename;
			
			// First button of an entry loads that file, second asks to delete it; each listener
			// captures its own file path.
			mapEntry.GetComponentsInChildren<Button>()[0].onClick.AddListener( () =>
			{
				StartCoroutine( loadMap(file) );
			});

			mapEntry.GetComponentsInChildren<Button>()[1].onClick.AddListener( () =>
			{
				showDeleteConfirmDialog( file );
			});
		}
	}

	public void hideDeleteConfirmDialog()
	{
		deletePanel.gameObject.SetActive( false );
	}

	/// <summary>
	/// Remembers the path and fills the translated confirmation text with the bare map name.
	/// </summary>
	public void showDeleteConfirmDialog( string map )
	{
		hideAllPanels();
		map_to_delete = map;

		deletePanel.gameObject.SetActive( true );

		string map_name = map_to_delete.Substring( map_dir.Length+1 );
		map_name = map_name.Substring( 0, map_name.Length - 4 );

		deletePanel.GetComponentInChildren<Text>().text = string.Format( Translator.getTranslation( "canvas.deletepanel.text" ), map_name );
	}

	public void ConfirmDelete()
	{
		System.IO.File.Delete( map_to_delete );
		hideDeleteConfirmDialog();
	}

	public void hideLoadingPanel()
	{
		loadingPanel.gameObject.SetActive( false );
	}


	public void showSavingPanel()
	{
		hideAllPanels();
		savingPanel.gameObject.SetActive(true );
	}
	public void hideSavingPanel()
	{
		savingPanel.gameObject.SetActive( false );
	}


	/// <summary>
	/// Clears every tile to unpainted, removes all objects, then starts editing under the name from
	/// the create panel.
	/// </summary>
	public void makeNewMap( bool force )
	{
		foreach( EditorPlatform p in platforms )
		{
			p.platformState = PlatformState.UB;
			p.isLeaderSpawn = false;
			p.UpdateBlock();
		}
		foreach( Transform o in mapObjectParent.transform )
		{
			Destroy( o.gameObject );
		}

		viewOnly = false;

		hideAllPanels();
		mapNameDisplay.text = mapNameField.text;
		editMapNameField.text = mapNameField.text;
		makeTerrain();

		useMapTool();
	}




	public void showNewConfirmDialog()
	{
		hideAllPanels();
		newOverridePanel.gameObject.SetActive(true );
	}
	public void hideNewConfirmDialog()
	{
		newOverridePanel.gameObject.SetActive(false );
	}




	public void showLoadConfirmDialog()
	{
		hideAllPanels();
		overrideWithLoadPanel.gameObject.SetActive(true );
	}
	public void hideLoadConfirmDialog()
	{
		overrideWithLoadPanel.gameObject.SetActive(false );
	}



	/// <summary>
	/// With unsaved changes and no force, shows the confirmation dialog instead; calling again with
	/// force continues. Then enters view-only mode with a fresh preview grid built from the
	/// sliders.
	/// </summary>
	public void showCreatePanel( bool force = false )
	{
		hideAllPanels();
		if( this.hasChangedSomething )
		{
			if( force == false )
			{
				showNewConfirmDialog();
				return;
			}
			else
			{
				hideNewConfirmDialog();
			}
		}

		mapNameDisplay.text = "";

		mapNameField.interactable = true;
		viewOnly = true;
		detailedMap.gameObject.SetActive( false );

		mapNameField.text = "Unnamed";
		createPanel.gameObject.SetActive(true );
		updatedCreateMapValues();
	}
	/// <summary>
	/// Setting size to zero makes GenerateMap remove the grid and hide the preview.
	/// </summary>
	public void hideCreatePanel()
	{
		createPanel.gameObject.SetActive(false );
		width = 0;
		height = 0;
		GenerateMap();
	}

	/// <summary>
	/// Terrain covers the grid plus the border on each axis, e.g. 21 plus 10 gives 31.
	/// </summary>
	public void makeTerrain()
	{
		detailedMap.width = width + border;
		detailedMap.length = height + border;

		detailedMap.gameObject.SetActive( true );
		detailedMap.GenerateTerrain();
		borderPreview.gameObject.SetActive( false );
		pausePanel.gameObject.SetActive(false);
	}

	public void hideAllPanels()
	{
		loadingPanel.gameObject.SetActive(false );
		savingPanel.gameObject.SetActive(false );
		newOverridePanel.gameObject.SetActive(false );
		createPanel.gameObject.SetActive(false );
		sharePanel.gameObject.SetActive(false );
		deletePanel.gameObject.SetActive(false );
	}

	public void goToMainMenu()
	{
		CustomSceneManager.LoadScene("menu",true,true);
	}

	public void togglePausePanel()
	{
		pausePanel.gameObject.SetActive( !pausePanel.gameObject.activeSelf );
	}


	/// <summary>
	/// Map tool: objects lose their colliders and fade to 30% opacity so raycasts reach the tiles
	/// below; tile colliders are on, unpainted tiles visible, and painting is enabled.
	/// </summary>
	public void useMapTool()
	{
		hideToolPanels();

		mapSettingsPanel.gameObject.SetActive(true);
		mapTool.gameObject.SetActive( true );
		mapToolPanel.gameObject.SetActive( true );

		foreach( MapObject o in FindObjectsOfType<MapObject>() )
		{
			o.GetComponent<BoxCollider>().enabled = false;
			foreach( Material insides in o.GetComponent<MeshRenderer>().materials )
			{
				var color = insides.color;
				insides.color = new Color(color.r, color.g, color.b, 0.3f);
				StandardShaderUtils.ChangeRenderMode(insides, BlendMode.Fade);
			}
		}
		foreach( EditorPlatform p in platforms )
		{
			p.GetComponent<BoxCollider>().enabled = true;

			if( p.platformState == PlatformState.UB )
			{
				p.gameObject.SetActive( true );
			}
		}
		detailedMap.enabled = false;

		this.viewOnly = false;
		borderPreview.gameObject.SetActive( false );
	}


	/// <summary>
	/// Terrain tool: tile colliders off and unpainted tiles hidden so the terrain editor gets the
	/// pointer; painting stops.
	/// </summary>
	public void useTerrainTool()
	{
		hideToolPanels();

		terrainTool.gameObject.SetActive( true );
		terrainToolPanel.gameObject.SetActive( true );

		foreach( EditorPlatform p in platforms )
		{
			p.GetComponent<BoxCollider>().enabled = false;
			if( p.platformState == PlatformState.UB )
			{
				p.gameObject.SetActive( false );
			}
		}

		viewOnly = true;
		detailedMap.enabled = true;
		borderPreview.gameObject.SetActive( true );
	}



	/// <summary>
	/// Object tool: objects are opaque and clickable again; painting stops.
	/// </summary>
	public void useObjectTool()
	{
		hideToolPanels();

		objectTool.gameObject.SetActive( true );
		objectToolPanel.gameObject.SetActive( true );

		foreach( MapObject o in FindObjectsOfType<MapObject>() )
		{
			o.GetComponent<BoxCollider>().enabled = true;
			foreach( Material insides in o.GetComponent<MeshRenderer>().materials )
			{
				var color = insides.color;
				insides.color = new Color(color.r, color.g, color.b, 1.0f);
				StandardShaderUtils.ChangeRenderMode(insides, BlendMode.Opaque);
			}
		}
		foreach( EditorPlatform p in platforms )
		{
			p.GetComponent<BoxCollider>().enabled = true;
		}
		detailedMap.enabled = false;

		viewOnly = true;
		borderPreview.gameObject.SetActive( false );
	}



	/// <summary>
	/// Ends editing of any selected object before hiding all tool panels.
	/// </summary>
	private void hideToolPanels()
	{
		if( MapObject.current_selected != null )
		{
			MapObject.current_selected.EndEditing();
		}
		terrainTool.gameObject.SetActive( false );
		terrainToolPanel.gameObject.SetActive( false );
		mapTool.gameObject.SetActive( false );
		mapToolPanel.gameObject.SetActive( false );
		objectTool.gameObject.SetActive( false );
		objectToolPanel.gameObject.SetActive( false );
	}


	/// <summary>
	/// Pushes slider values to the terrain editor; size and max height are cut to whole numbers.
	/// </summary>
	public void updateTool()
	{
		detailedMap.setToolSize( (int)sliderToolSize.value );
		detailedMap.setToolStrength( sliderToolStrength.value ); 
		detailedMap.setMaxHeight( (int)sliderMaxHeight.value );
	}

	public void setMaxHeightSlider( int maxHeight )
	{
		sliderMaxHeight.value = maxHeight;
	}








	//share tools
	public void showSharePanel()
	{
		hideAllPanels();
		shareConfirm.gameObject.SetActive( true );
		shareCompleted.gameObject.SetActive( false );
		shareInProgress.gameObject.SetActive( false );
		sharePanel.gameObject.SetActive( true );
	}

	/// <summary>
	/// Serialises without touching disk; if validation fails the share panel closes and the error
	/// text remains.
	/// </summary>
	public void startShareMap()
	{
		string map_str = saveMap( false, true );
		if( map_str == null )
		{
			hideSharePanel();
			return;
		}

		StartCoroutine( shareMap( map_str ) );
	}

	/// <summary>
	/// Posts the map JSON with the user id, then shows either the returned code or the error text
	/// in the completed panel.
	/// </summary>
	public IEnumerator shareMap( string map_str )
	{
		shareConfirm.gameObject.SetActive( false );
		shareInProgress.gameObject.SetActive( true );


		WWWForm form = new WWWForm();
		form.AddField( "map_code", map_str);

		UnityWebRequest www = UnityWebRequest.Post( NetworkController.current.serverListUrl+"sharemap.php?userid="+Userdata.current.userid, form );
		yield return www.SendWebRequest();

		if( www.isNetworkError || www.isHttpError )
		{
			Debug.Log( www.error );
			shareCompleted.GetComponentInChildren<InputField>( true ).text = www.error;
		}
		else
		{
			if( www.downloadHandler.text.StartsWith( "done" ) )
			{
				// Reply is "done", one separator character, then the code; "done ab12" shows
				// "AB12".
				shareCompleted.GetComponentInChildren<InputField>( true ).text = www.downloadHandler.text.Substring( 5 ).ToUpper();
			}
			else
			{
				shareCompleted.GetComponentInChildren<InputField>( true ).text = www.downloadHandler.text;
			}
		}
		www.Dispose();

		shareInProgress.gameObject.SetActive( false );
		shareCompleted.gameObject.SetActive( true );
	}





	public void loadFromShareCode()
	{
		StartCoroutine( loadFromShareCode_Async() );
	}

	/// <summary>
	/// Fetches a shared map by code. On success the text after "done" and one separator is loaded
	/// as JSON and the field cleared; any other reply is shown in the field. Network errors are
	/// only logged.
	/// </summary>
	public IEnumerator loadFromShareCode_Async()
	{
		UnityWebRequest www = UnityWebRequest.Get( NetworkController.current.serverListUrl+"sharemap.php?share_code="+shareCode.text );
		yield return www.SendWebRequest();

		if( www.isNetworkError || www.isHttpError )
		{
			Debug.Log( www.error );
		}
		else
		{
			if( www.downloadHandler.text.StartsWith( "done" ) )
			{
				StartCoroutine( loadMap( www.downloadHandler.text.Substring( 5 ), true ) );
				shareCode.text = "";
			}
			else
			{
				shareCode.text = www.downloadHandler.text;
			}
		}
		www.Dispose();
	}







	public void hideSharePanel()
	{
		sharePanel.gameObject.SetActive( false );
	}




	/// <summary>
	/// Index must be within MapObjects.current.skyboxes; it is stored so saveMap writes it.
	/// </summary>
	public void setSkybox( int index )
	{
		skybox = index;
		Camera.main.GetComponent<Skybox>().material = MapObjects.current.skyboxes[ index ];
	}





	public void enableTransform( Transform transform )
	{
		transform.gameObject.SetActive( true );
	}

	public void disableTransform( Transform transform )
	{
		transform.gameObject.SetActive( false );
	}






	/// <summary>
	/// Sliders run 0 to 255 and Color uses 0 to 1, so 128 becomes about 0.502. Sets the preview
	/// swatch and the colour for new objects.
	/// </summary>
	public void updateColor()
	{
		Color temp_color = new Color( valueR.value/255, valueG.value/255, valueB.value/255 );
		displayColor.color = temp_color;
		MapObjects.current.current_color = temp_color;
	}

	/// <summary>
	/// Copies an image's colour back onto the sliders in the 0 to 255 range.
	/// </summary>
	public void updateColor( Image image )
	{
		valueR.value = image.color.r*255;
		valueG.value = image.color.g*255;
		valueB.value = image.color.b*255;
	}
}
