/*
 * Emits one particle at the left or right foot anchor from a shared particle system. Each particle
 * copies the system's start size, lifetime and color and gets zero velocity, so every footprint
 * stays where it was placed. Nothing is emitted when particles is unset.
 */
using UnityEngine;

public class FootstepsSpawn : MonoBehaviour
{
	[SerializeField]
	private Transform leftFootAnchor, rightFootAnchor;

	[SerializeField]
	private ParticleSystem particles;

	public void SpawnLeft()
	{
		if (particles != null) {

			ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams ();
			ep.position = leftFootAnchor.position; 
			ep.velocity = Vector3.zero;
			ep.startSize = particles.startSize;
			ep.startLifetime = particles.startLifetime;
			ep.startColor = particles.startColor;

			particles.Emit(ep, 1);

		}
	}

	public void SpawnRight()
	{
		if (particles != null) {

			ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams ();
			ep.position = rightFootAnchor.position; 
			ep.velocity = Vector3.zero;
			ep.startSize = particles.startSize;
			ep.startLifetime = particles.startLifetime;
			ep.startColor = particles.startColor;

			particles.Emit(ep, 1);
		}
	}

}
