/*
 * Component that stores a single public integer id on its GameObject.
 */
using UnityEngine;

public class FireballTileId : MonoBehaviour
{
	public int id;
}
