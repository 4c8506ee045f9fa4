/*
 * Immediate-mode main menu. While in the Menu state, OnGUI draws a column of buttons, and a click
 * switches menuState; later in the same OnGUI call the matching handler runs. The battle generator
 * edits a list of Encounter entries, each an enemy prefab index and a count, and StartBattle
 * lowers the player tank onto the ground and spawns the listed enemies. Start only logs a
 * penetration figure computed from fixed values.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour {
	public GUISkin skin;
	public Texture2D mainMenuBackground;
	private MenuState menuState = MenuState.Menu;
	private float buttonWidth = .3f;
	
	enum MenuState{
		Menu,
		Ingame,
		Campaign,
		SingleMissions,
		BattleGenerator,
		Options,
		Quit,
	};
	
	/// <summary>
	/// Starts empty; choosing the battle generator adds one entry each time it is clicked.
	/// </summary>
	private Encounter[] encounters = new Encounter[0];
	
	public GameObject[] enemyVehicles;
	public GameObject playerTank;
	
	private void Start(){
		float ballisticLimitVelocity = 3400;
		
		float length = 92.4f;
		float mass = 10000;
		
		float diameter = 2;
		
		float muzzleVelocity = 1555;
		
		// Computes mass/d³ · (d/length)^0.3 · (v/vlimit)²: 1250 · ≈0.317 · ≈0.209, which comes to
		// about 83.
		float penetrationDepth = mass / Mathf.Pow(diameter, 3) * Mathf.Pow(diameter/length, .3f) * (Mathf.Pow(muzzleVelocity, 2) / Mathf.Pow(ballisticLimitVelocity, 2));
		
		Debug.Log(penetrationDepth);
	}
	
	private void OnGUI(){
		GUI.skin = skin;
		if(menuState == MenuState.Menu){
			Rect backgroundRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(backgroundRect, mainMenuBackground);
			// Centres the button horizontally: on a 1000-px-wide screen its width is 300 and x is
			// 350.
			Rect campaignButtonRect = new Rect(Screen.width * .5f - Screen.width * buttonWidth * 0.5f, 30, Screen.width * buttonWidth, 20);
			// Each later button is drawn in the else branch, so in the pass where one button
			// reports a click, the buttons below it are not drawn.
			if(GUI.Button(campaignButtonRect, "" + MenuState.Campaign)){
				menuState = MenuState.Campaign;
			} else {
				Rect singleMissionsButtonRect = new Rect(Screen.width * .5f - Screen.width * buttonWidth * 0.5f, 50, Screen.width * buttonWidth, 20);
				if(GUI.Button(singleMissionsButtonRect, "" + MenuState.SingleMissions)){
					menuState = MenuState.SingleMissions;
				} else {
					Rect battleGeneratorButtonRect = new Rect(Screen.width * .5f - Screen.width * buttonWidth * 0.5f, 70, Screen.width * buttonWidth, 20);
					if(GUI.Button(battleGeneratorButtonRect, "" + MenuState.BattleGenerator)){
						IncreaseEncounterCount();
						menuState = MenuState.BattleGenerator;
					} else {
						Rect optionsButtonRect = new Rect(Screen.width * .5f - Screen.width * buttonWidth * 0.5f, 90, Screen.width * buttonWidth, 20);
						if(GUI.Button(optionsButtonRect, "" + MenuState.Options)){
							menuState = MenuState.Options;
						} else {
							Rect quitButtonRect = new Rect(Screen.width * .5f - Screen.width * buttonWidth * 0.5f, 110, Screen.width * buttonWidth, 20);
							if(GUI.Button(quitButtonRect, "" + MenuState.Quit)){
								menuState = MenuState.Quit;
							}
						}
					}
				}
			}
		} 
		
		// Separate ifs rather than else-if, so a state set by a click above is handled in the same
		// OnGUI call.
		if(menuState == MenuState.Campaign){
			DoCampaign();
		}
		if(menuState == MenuState.SingleMissions){
			DoSingleMissions();
		}
		if(menuState == MenuState.BattleGenerator){
			DoBattleGenerator();
		}
		if(menuState == MenuState.Options){
			DoOptions();
		}
		if(menuState == MenuState.Quit){
			DoQuit();
		}
	}
	
	private void DoCampaign(){
		Application.LoadLevel("Scene01 Graphics TK");
	}
	
	private void DoSingleMissions(){
		
	}
	
	private void IncreaseEncounterCount(){
		// Grows the list by copying it into an array one longer; the new entry starts with type 0
		// and count 5.
		Encounter[] newEncounters = new Encounter[encounters.Length + 1];
		for(int i = 0; i < encounters.Length; i++){
			newEncounters[i] = encounters[i];
		}
		newEncounters[encounters.Length] = new Encounter();
		encounters = newEncounters;
	}
	
	private void DecreaseEncounterCount(){
		// Removing from an empty list leaves it empty.
		if(encounters.Length == 0){
			return;
		}
		
		// Copies all but the last element, so the newest entry is the one dropped.
		Encounter[] newEncounters = new Encounter[encounters.Length - 1];
		for(int i = 0; i < newEncounters.Length; i++){
			newEncounters[i] = encounters[i];
		}
		encounters = newEncounters;
	}
	
	private void DoBattleGenerator(){
		Rect addButtonRect = new Rect(20,20,20,20);
		if(GUI.Button(addButtonRect, "+")){
			IncreaseEncounterCount();
		}
		
		Rect subButtonRect = new Rect(40,20,20,20);
		if(GUI.Button(subButtonRect, "-")){
			DecreaseEncounterCount();
		}
		
		for(int i = 0; i < encounters.Length; i++){
			DoEncounterLine(i);
		}
		
		// Places the button below the rows: with 2 encounters, y is 180, and the last row ends at
		// 120.
		Rect startButtonRect = new Rect(20, 60 * (1 + encounters.Length), 200, 20);
		if(GUI.Button(startButtonRect, "Start Battle")){
			StartCoroutine(StartBattle());
		}
	}
	
	/// <summary>
	/// Starts the player at height 1000 and steps it down 10 units per physics step until a 10-unit
	/// downward ray hits; the ray length equals the step, so no height band is skipped. The player
	/// is then set 5 units above the hit point with its velocity zeroed.
	/// </summary>
	private IEnumerator StartBattle(){
		GameObject playerVehicle = ((GameObject)GameObject.Instantiate(playerTank));
		playerVehicle.transform.position = new Vector3(0,1000,0);
		RaycastHit ground;
		while(Physics.Raycast(playerVehicle.transform.position, Vector3.down, out ground, 10) == false){
			playerVehicle.transform.position -= Vector3.up * 10;
			yield return new WaitForFixedUpdate();
		}
		playerVehicle.transform.position = ground.point + Vector3.up * 5;
		playerVehicle.rigidbody.velocity = Vector3.zero;
		
		VehicleController vp = playerVehicle.GetComponent<VehicleController>();
		
		for(int i = 0; i < encounters.Length; i++){
			for(int j = 0; j < encounters[i].count; j++){
				// type indexes enemyVehicles, and DoEncounterLine keeps it within 0..Length-1; all
				// enemies start at the same fixed position.
				GameObject enemyVehicle = ((GameObject)GameObject.Instantiate(enemyVehicles[encounters[i].type]));
				enemyVehicle.transform.position = new Vector3(-994,1591,883);
	
				AIControllerBase enemyControllerBase = enemyVehicle.GetComponent<AIControllerBase>();
				// Hands each enemy the player's VehicleController.
				enemyControllerBase.SetHit(vp);
			}
		}
	}
	
	/// <summary>
	/// Each encounter takes a 60-px band: the count row at y 20+60i and the type row at 40+60i.
	/// </summary>
	private void DoEncounterLine(int i){
		Rect countLabel = new Rect(20, 20 + i * 60, 200, 20);
		GUI.Label(countLabel, "" + encounters[i].count);
		Rect countPlusButton = new Rect(240, 20 + i * 60, 20, 20);
		if(GUI.Button(countPlusButton, "+")){
			encounters[i].count++;
		}
		Rect countSubButton = new Rect(260, 20 + i * 60, 20, 20);
		if(GUI.Button(countSubButton, "-")){
			// No lower bound here; a count of zero or less makes StartBattle spawn nothing for
			// that entry.
			encounters[i].count--;
		}
		
		Rect typeLabel = new Rect(20, 40 + i * 60, 200, 20);
		GUI.Label(typeLabel, "" + enemyVehicles[encounters[i].type].name);
		Rect typePlusButton = new Rect(240, 40 + i * 60, 20, 20);
		if(GUI.Button(typePlusButton, "+")){
			// With the check below, this keeps type a valid index into enemyVehicles.
			if(encounters[i].type < enemyVehicles.Length - 1)
				encounters[i].type++;
		}
		Rect typeSubButton = new Rect(260, 40 + i * 60, 20, 20);
		if(GUI.Button(typeSubButton, "-")){
			if(encounters[i].type > 0)
				encounters[i].type--;
		}
	}
	
	private void DoOptions(){
		
	}
	
	private void DoQuit(){
		Application.Quit();
	}
	
	/// <summary>
	/// A class, so the in-place edits to type and count change the object held in the array, and
	/// IncreaseEncounterCount copies references, not entries.
	/// </summary>
	private class Encounter{
		public int type = 0;
		public int count = 5;
	}
}
