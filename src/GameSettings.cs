using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The values of the current mode. SetMode starts from the Medium values and each mode changes
/// what its name says. Units: world units (a grid square is Grid.N wide), seconds, grid squares for
/// distances in the level.
/// </summary>
public static class GameSettings
{
	public static GameMode CurrentMode;

	public static int MaxJumps;
	public static float MaxJumpSpeed;
	public static float JumpTime;
	public static float ConstantFallSpeed;
	public static string BackgroundName;

	// Unique node -> (GridX, GridY - 1) of the square it stands in; the rest get seeded places.
	public static Dictionary<UniqueNodeID, Vector2> UniqueNodeLibrary = new Dictionary<UniqueNodeID, Vector2>
	{
		{ UniqueNodeID.Sidehouse, new Vector2(0, 0) },
		{ UniqueNodeID.Stairs, new Vector2(-1, 2) },
		{ UniqueNodeID.CircleRock, new Vector2(2, 4) },
	};

	public static int NodeMinSize;
	public static int NodeMaxSize;
	public static int SqrLevels;
	public static float SqrRandomRange;
	public static float SqrEdgeMargin;

	public static float MaxIntensityDistance;
	public static float LaserEnemyStartDistance;
	public static float LaserEnemyBaseOccurance;
	public static float DangerAreaBaseRate;
	public static float BasePoolSpeed;
	public static float MaxPoolDistance;
	public static int MaxCameraDistance;
	public static float BaseMaxGameIntensity;
	// Random lasers come every MinRandomLaserSeconds plus up to RandomLaserSeconds; 0 means none.
	public static float MinRandomLaserSeconds;
	public static float RandomLaserSeconds;

	static GameSettings()
	{
		SetMode(GameMode.Easy);
	}

	public static void SetMode(GameMode mode)
	{
		CurrentMode = mode;

		MaxJumps = 2; MaxJumpSpeed = 300f; JumpTime = 1f; ConstantFallSpeed = -16f; BackgroundName = "Day";
		NodeMinSize = 10; NodeMaxSize = 110; SqrLevels = 3; SqrRandomRange = 0.15f; SqrEdgeMargin = 14f;
		MaxIntensityDistance = 10f; LaserEnemyStartDistance = 3f; LaserEnemyBaseOccurance = 0.05f; DangerAreaBaseRate = 0.04f;
		BasePoolSpeed = 18f; MaxPoolDistance = 600f; MaxCameraDistance = 350; BaseMaxGameIntensity = 1.6f;
		MinRandomLaserSeconds = 0f; RandomLaserSeconds = 0f;

		switch (mode)
		{
		case GameMode.Easy:
		case GameMode.SecretC:
			MaxJumps = 3; BackgroundName = "Dawn"; LaserEnemyBaseOccurance = 0f; DangerAreaBaseRate = 0f;
			BasePoolSpeed = 12f; MaxPoolDistance = 700f; BaseMaxGameIntensity = 1.4f;
			break;
		case GameMode.Hard:
		case GameMode.BoulderCade:
			BackgroundName = "Dusk"; LaserEnemyStartDistance = 2f; LaserEnemyBaseOccurance = 0.1f; DangerAreaBaseRate = 0.07f;
			BasePoolSpeed = 24f; MaxPoolDistance = 500f; BaseMaxGameIntensity = 1.8f;
			break;
		case GameMode.Nightmare:
			BackgroundName = "Night"; LaserEnemyStartDistance = 1f; LaserEnemyBaseOccurance = 0.15f; DangerAreaBaseRate = 0.1f;
			BasePoolSpeed = 30f; MaxPoolDistance = 450f; BaseMaxGameIntensity = 2f;
			break;
		case GameMode.Doom:
			BackgroundName = "Doom"; MaxIntensityDistance = 6f; LaserEnemyStartDistance = 1f; LaserEnemyBaseOccurance = 0.25f;
			DangerAreaBaseRate = 0.12f; BasePoolSpeed = 36f; MaxPoolDistance = 400f; BaseMaxGameIntensity = 2.4f;
			break;
		case GameMode.FeverDream:
		case GameMode.SecretB:
			BackgroundName = "Fever"; MaxIntensityDistance = 6f; BaseMaxGameIntensity = 2.2f;
			break;
		case GameMode.LeapOfFaith:
			MaxJumps = 1; MaxJumpSpeed = 380f; BackgroundName = "Night";
			break;
		case GameMode.Labyrinth:
			NodeMaxSize = 60; SqrLevels = 4; SqrEdgeMargin = 5f; BackgroundName = "Dawn";
			break;
		case GameMode.NoMistakes:
			BackgroundName = "Dusk"; BasePoolSpeed = 42f; MaxPoolDistance = 300f;
			break;
		case GameMode.ManyJumps:
			MaxJumps = 1024; BackgroundName = "Fever";
			break;
		case GameMode.DontTouchGround:
			// Jumps are never used up here, so MaxJumps only has to allow the first one.
			MaxJumps = 1; MaxJumpSpeed = 260f; ConstantFallSpeed = -10f; BackgroundName = "Night";
			break;
		case GameMode.OneNode:
			// No square holds a node: only the start node is left, turning.
			SqrLevels = 0; NodeMinSize = 1000; BasePoolSpeed = 4f; LaserEnemyBaseOccurance = 0f; DangerAreaBaseRate = 0f;
			break;
		case GameMode.SecretA:
			BackgroundName = "Night"; LaserEnemyStartDistance = 0f; LaserEnemyBaseOccurance = 0.3f;
			MinRandomLaserSeconds = 1.5f; RandomLaserSeconds = 3f;
			break;
		case GameMode.Tutorial:
			// The pool starts far down; MaxIntensityDistance 7 lets MakeHard's intensity of 7 reach full speed.
			MaxJumps = 3; BackgroundName = "Dawn"; LaserEnemyBaseOccurance = 0f; DangerAreaBaseRate = 0f;
			BasePoolSpeed = 5f; MaxPoolDistance = 3000f; MaxCameraDistance = 280; MaxIntensityDistance = 7f; BaseMaxGameIntensity = 1f;
			break;
		}
	}
}
