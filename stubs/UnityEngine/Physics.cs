// Stand-in for Unity's physics, the least the ball needs: sphere and box contacts reported to rigid bodies.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (T c in go.GetComponents<T>())
						yield return c;
		}

		/// <summary>Each fixed step: a body whose collider touches another gets OnCollisionEnter, then OnCollisionStay.</summary>
		internal static void Simulate()
		{
			Collider[] colliders = Live<Collider>().Where(c => c.enabled).ToArray();
			var now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Rigidbody body in Live<Rigidbody>().ToArray())
				foreach (Collider mine in body.GetComponents<Collider>())
				{
					if (!mine.enabled) continue;
					foreach (Collider other in colliders)
					{
						if (other.gameObject == body.gameObject || mine.destroyed || other.destroyed) continue;
						ContactPoint contact;
						if (!Touch(mine, other, out contact)) continue;
						var pair = new KeyValuePair<Collider, Collider>(mine, other);
						now.Add(pair);
						Collision collision = new Collision { collider = other, contacts = new[] { contact } };
						body.gameObject.SendMessage(touching.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
					}
				}
			// A pair that stops touching simply drops out of the set, so no OnCollisionExit is
			// sent, unlike Unity; messages also go only to the body's own GameObject, and nothing
			// is ever moved.
			touching = now;
		}

		static bool Touch(Collider a, Collider b, out ContactPoint contact)
		{
			contact = new ContactPoint { thisCollider = a, otherCollider = b };
			SphereCollider sphere = a as SphereCollider;
			if (sphere == null) return false;
			Vector3 center = sphere.transform.TransformPoint(sphere.center);
			Vector3 s = sphere.transform.lossyScale;
			float radius = sphere.radius * System.Math.Max(Mathf.Abs(s.x), System.Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			Vector3 closest;
			Vector3 normal;
			BoxCollider box = b as BoxCollider;
			if (box != null)
			{
				Vector3 local = box.transform.InverseTransformPoint(center) - box.center;
				Vector3 half = box.size * 0.5f;
				Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
				if (clamped == local)
				{
					// The centre is inside the box: push out through the nearest face.
					Vector3 depth = new Vector3(half.x - Mathf.Abs(local.x), half.y - Mathf.Abs(local.y), half.z - Mathf.Abs(local.z));
					if (depth.x <= depth.y && depth.x <= depth.z) clamped.x = Mathf.Sign(local.x) * half.x;
					else if (depth.y <= depth.z) clamped.y = Mathf.Sign(local.y) * half.y;
					else clamped.z = Mathf.Sign(local.z) * half.z;
					closest = box.transform.TransformPoint(clamped + box.center);
					normal = (closest - center).normalized;
				}
				else
				{
					closest = box.transform.TransformPoint(clamped + box.center);
					if ((center - closest).magnitude > radius) return false;
					normal = (center - closest).normalized;
				}
			}
			else
			{
				SphereCollider other = b as SphereCollider;
				if (other == null) return false;
				Vector3 otherCenter = other.transform.TransformPoint(other.center);
				float distance = (center - otherCenter).magnitude;
				if (distance > radius + other.radius || distance == 0) return false;
				normal = (center - otherCenter) / distance;
				closest = otherCenter + normal * other.radius;
			}
			contact.point = closest;
			contact.normal = normal;
			return true;
		}
	}
}
