// Stand-in for the Unity engine (not Unity itself): circle colliders, triggers, walls and raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		internal abstract float WorldRadius { get; }

		internal Vector2 WorldCenter
		{
			get { return transform.position; }
		}

		// The body this collider moves with: the nearest Rigidbody2D on it or above it.
		public Rigidbody2D attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}
	}

	// Marks a moving body: its solid colliders are pushed out of solid colliders without one.
	public class Rigidbody2D : Component
	{
		public bool isKinematic;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	public static class Physics2D
	{
		// The nearest collider hit within the distance whose object is on a layer of the mask; a ray
		// that starts inside a collider hits it at once.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestDistance = float.PositiveInfinity;
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in Engine.ActiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector2 center = c.WorldCenter;
				float r = c.WorldRadius;
				Vector2 toCenter = center - origin;
				float hitDistance;
				if (toCenter.sqrMagnitude <= r * r)
				{
					hitDistance = 0;
				}
				else
				{
					if (dir.sqrMagnitude == 0)
						continue;
					float along = Vector2.Dot(toCenter, dir);
					float across2 = toCenter.sqrMagnitude - along * along;
					if (along < 0 || across2 > r * r)
						continue;
					hitDistance = along - Mathf.Sqrt(r * r - across2);
				}
				if (hitDistance <= distance && hitDistance < bestDistance)
				{
					bestDistance = hitDistance;
					best.collider = c;
				}
			}
			return best;
		}

		private static void Measure(List<Collider2D> colliders, Vector2[] centers, float[] radii)
		{
			for (int i = 0; i < colliders.Count; i++)
			{
				centers[i] = colliders[i].WorldCenter;
				radii[i] = colliders[i].WorldRadius;
			}
		}

		// As in Unity, a pair needs a body on at least one side, and colliders of one body do not meet.
		private static bool CanMeet(Rigidbody2D a, Rigidbody2D b)
		{
			return (a != null || b != null) && (object)a != b;
		}

		// One physics step: solid bodies are pushed apart, then every overlapping pair with a trigger
		// calls OnTriggerStay2D on the scripts of both colliders' own objects.
		internal static void Simulate()
		{
			List<Collider2D> colliders = new List<Collider2D>(Engine.ActiveColliders());
			int n = colliders.Count;
			Rigidbody2D[] bodies = new Rigidbody2D[n];
			Vector2[] centers = new Vector2[n];
			float[] radii = new float[n];
			for (int i = 0; i < n; i++)
				bodies[i] = colliders[i].attachedRigidbody;
			Measure(colliders, centers, radii);

			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider2D a = colliders[i];
					Collider2D b = colliders[j];
					if (a.isTrigger || b.isTrigger || !CanMeet(bodies[i], bodies[j]))
						continue;
					Vector2 delta = centers[i] - centers[j];
					float overlap = radii[i] + radii[j] - delta.magnitude;
					if (overlap <= 0)
						continue;
					Vector2 push = (delta.sqrMagnitude > 0 ? delta.normalized : Vector2.right) * overlap;
					bool moveA = bodies[i] != null && !bodies[i].isKinematic;
					bool moveB = bodies[j] != null && !bodies[j].isKinematic;
					if (moveA && moveB)
					{
						bodies[i].transform.position += (Vector3)(push * 0.5f);
						bodies[j].transform.position -= (Vector3)(push * 0.5f);
					}
					else if (moveA)
					{
						bodies[i].transform.position += (Vector3)push;
					}
					else if (moveB)
					{
						bodies[j].transform.position -= (Vector3)push;
					}
					if (moveA || moveB)
						Measure(colliders, centers, radii);
				}
			}

			List<KeyValuePair<Collider2D, Collider2D>> contacts = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider2D a = colliders[i];
					Collider2D b = colliders[j];
					if (!(a.isTrigger || b.isTrigger) || !CanMeet(bodies[i], bodies[j]))
						continue;
					float reach = radii[i] + radii[j];
					if ((centers[i] - centers[j]).sqrMagnitude < reach * reach)
						contacts.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			}
			foreach (KeyValuePair<Collider2D, Collider2D> contact in contacts)
			{
				Engine.SendTrigger(contact.Key, contact.Value);
				Engine.SendTrigger(contact.Value, contact.Key);
			}
		}
	}
}
