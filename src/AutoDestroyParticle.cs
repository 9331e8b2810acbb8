/*
 * Destroys its GameObject after the particle system's main duration elapses.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestroyParticle : MonoBehaviour {
	IEnumerator Start() {
		yield return new WaitForSeconds(GetComponent<ParticleSystem>().main.duration);
		Destroy(gameObject);
	}
}
