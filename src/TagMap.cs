/*
 * Collects Unity tag names as compile-time constants so code compares tags against one shared
 * spelling of each.
 */
using UnityEngine;

public class TagMap
{

	//Tags
	public const string NPC_TAG = "NPC";
	public const string PLAYER = "Player";
	public const string ROCK = "Rock";
	public const string INTERACTABLE = "Interactable";
	public const string PATH_NODE = "PathNode";
	public const string OLD_LADY = "OldLady";
	public const string FEET_COLLIDER = "FeetCollider";
	public const string MODEL_GARBAGE = "ModelGarbage";
	public const string PLAYER_SPEECH = "PlayerSpeech";
	public const string DIALOGUE_BLACK_MASK = "DialogueBlackMask";

}
