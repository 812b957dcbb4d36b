/*
 * Destroys any object that collides with, or enters a trigger on, this object's 2D collider.
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour
{
	private void OnCollisionEnter2D(Collision2D collision)
	{
		Destroy(collision.gameObject);
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		Destroy(collider.gameObject);
	}
}
