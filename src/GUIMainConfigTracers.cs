/*
 * Draws the cycle-selection block of the main config screen and applies the player's choice. Each
 * cycle the player qualifies for gets a toggle plus a Ctrl+digit shortcut, and all of them write
 * one local choice that starts from PlayerSelfData.CurrentVehicleType. Only when that choice
 * differs from the stored one is it validated, stored, shown by activating the matching model,
 * marked with a camera effect and a sound, and sent to the server when networked. A Ctrl+S
 * shortcut unlocks one extra toggle through a coroutine that waits for the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class GUIMainConfigTracers : GUIMainConfigHelper {
	static readonly LoggingFacade log = new LoggingFacade(typeof(GUIMainConfigTracers));
	public ExplosionCamera tracerSwitchCamEffect;

	Quaternion tracerPreviewsRot;

	/// <summary>
	/// Set only by the coroutine at the end of this class and never cleared here, so once unlocked
	/// the extra toggle stays for the life of this component.
	/// </summary>
	bool isScottsCycleAvailable = false;

	public void DrawSelectTracer( GUIStyle guiTitleStyle) 
	{
		GUILayout.BeginHorizontal();
		
		// At or below this screen width the flexible space pushes the title and the toggles toward
		// the right end of the horizontal group.
		if (Screen.width <= Layout.leftToRightAlignThreshold)
		{
			GUILayout.FlexibleSpace();
		}
		
		GUILayout.BeginVertical();
		GUILayout.Label("Your Tracer", guiTitleStyle);
		
		PlayerData playerSelfData = GameManager.Instance.PlayerSelfData;
		
		// Local working choice: the toggles below read it and overwrite it in order, so together
		// they act like a radio group.
		PlayerData.VehicleType curVehicleType = playerSelfData.CurrentVehicleType;
		
		// A cycle is offered when its enum value is not above MaxQualifiedVehicleType, or when
		// hackAllowAllCycles is set; the shortcut sits inside the same test, so it cannot pick a
		// cycle that is not offered.
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.TRaceONCycleV10)
		{
			// Toggle returns true both for the entry already checked and for one just clicked.
			// Each test sees the value written by the earlier ones, so a click on any entry
			// replaces the checked one, and a click on the checked entry leaves the choice
			// unchanged.
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.TRaceONCycleV10, "[1] TOI-Cycle V0.88") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("1")))
			{
				curVehicleType = PlayerData.VehicleType.TRaceONCycleV10;
			}
		}
		
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.AirTurnCycle)
		{
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.AirTurnCycle, "[2] The AirTurn Cycle") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("2")))
			{
				curVehicleType = PlayerData.VehicleType.AirTurnCycle;
			}
		}
		
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.TRaceONCycleV08)
		{
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.TRaceONCycleV08, "[3] TOI-Cycle V0.1") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("3")))
			{
				curVehicleType = PlayerData.VehicleType.TRaceONCycleV08;
			}
		}
		
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.Airborne)
		{
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.Airborne, "[4] Airborne") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("4")))
			{
				curVehicleType = PlayerData.VehicleType.Airborne;
			}
		}
		
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.JumpmaStarr)
		{
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.JumpmaStarr, "[5] JumpmaStarr") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("5")))
			{
				curVehicleType = PlayerData.VehicleType.JumpmaStarr;
			}
		}
		
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.Airmaster)
		{
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.Airmaster, "[6] Airmaster") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("6")))
			{
				curVehicleType = PlayerData.VehicleType.Airmaster;
			}
		}
		
		if (WebAccess.Instance.hackAllowAllCycles ||
			playerSelfData.MaxQualifiedVehicleType >= PlayerData.VehicleType.TilTair)
		{
			if (GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.TilTair, "[7] TilTair") ||
				(RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("7")))
			{
				curVehicleType = PlayerData.VehicleType.TilTair;
			}
		}
		
		if(isScottsCycleAvailable && GUILayout.Toggle(curVehicleType == PlayerData.VehicleType.TRaceONCycleFenmenix, "Fenmenix's Tron Cycle"))
		{
			curVehicleType = PlayerData.VehicleType.TRaceONCycleFenmenix;
		}
		// The key press only starts the coroutine, so the extra toggle above first appears on a
		// GUI pass after this frame has ended.
		if( RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("s"))
		{
			StartCoroutine(SwitchOnScottsCycle());
		}

		// Runs only on an actual change, not on every GUI pass.
		if (playerSelfData.CurrentVehicleType != curVehicleType)
		{
			// The Fenmenix cycle is exempt from the qualification limit so it can be picked even
			// when its enum value is above MaxQualifiedVehicleType.
			if (!WebAccess.Instance.hackAllowAllCycles && ((int)curVehicleType > (int)playerSelfData.MaxQualifiedVehicleType) &&
					(
						curVehicleType != PlayerData.VehicleType.TRaceONCycleFenmenix
					)
				)
			{
				// On rejection CurrentVehicleType keeps its old value, so the next pass re-reads
				// it and the toggles snap back.
				Main.RPCPlayerChangedVehicleFailed();
			}
			else
			{
				playerSelfData.CurrentVehicleType = curVehicleType;
				
				if (tracerSwitchCamEffect == null)
				{
					// Looked up on first use and then kept in the public field.
					tracerSwitchCamEffect = (ExplosionCamera)FindObjectOfType(typeof(ExplosionCamera));
				}
				tracerSwitchCamEffect.ExplodeSelf(false);
				if (TracerManager.Instance != null && SoundManager.Instance != null)
				{
					SoundManager.Instance.PlayEffect(TracerManager.Instance.TracerSpawnSound);
				}
				
				if (TracerManager.Instance != null)
				{
					// Model slot i is activated only when i equals the int value of the new
					// vehicle type, so PlayerModels must be ordered by the enum values; every
					// other slot is deactivated.
					for (int i = 0; i < TracerManager.Instance.PlayerModels.Length; ++i)
					{
						if ((int)playerSelfData.CurrentVehicleType == i)
						{
							TracerManager.Instance.PlayerModels[i].gameObject.SetActiveRecursively(true);
						}
						else 
						{						
							TracerManager.Instance.PlayerModels[i].gameObject.SetActiveRecursively(false);
						}
					}
				}
				
				// Send to server
				if (NetworkManager.Instance.IsNetworkActive)
				{
					// The server receives the enum as its int value.
					GameManager.Instance.networkView.RPC("RPCPlayerChangedVehicleServer", RPCMode.Server, (int)curVehicleType);			
				}
				
				
			}
		}
		GUILayout.EndVertical();
		GUILayout.Space(20);
		GUILayout.EndHorizontal();
	}
	
	IEnumerator SwitchOnScottsCycle()
	{
		// we must wait until the end of the frame because the input system might
		// have switched off the config flag in this frame
		yield return new WaitForEndOfFrame();

		isScottsCycleAvailable = true;
	}
}
