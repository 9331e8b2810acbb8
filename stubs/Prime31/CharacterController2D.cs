// Stand-in for Prime31's CharacterController2D: moves a box collider by raycasts that stop at solid platforms, with this game's additions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class CharacterController2D : MonoBehaviour
	{
		public class CharacterCollisionState2D
		{
			public bool right, left, above, below, becameGroundedThisFrame, wasGroundedLastFrame;

			public void reset()
			{
				right = left = above = below = becameGroundedThisFrame = false;
			}
		}

		public event Action<RaycastHit2D> onControllerCollidedEvent;
		public event Action<Collider2D> onTriggerEnterEvent, onTriggerStayEvent, onTriggerExitEvent;

		public float skinWidth = 0.02f;
		public LayerMask platformMask = 0;
		// Platforms landed on from above only.
		public LayerMask oneWayPlatformMask = 0;
		public int horizontalRayCount = 8, verticalRayCount = 4;
		// Moves without any collision check (the player's death and respawn).
		public bool ignoreCollisions;

		[NonSerialized] public Transform _transform;
		[NonSerialized] public CharacterCollisionState2D collisionState = new CharacterCollisionState2D();
		[NonSerialized] public Vector3 velocity;
		BoxCollider2D boxCollider;
		readonly List<RaycastHit2D> hits = new List<RaycastHit2D>();
		// A moving block or one-way platform stood on carries the player as its child.
		Transform movingBlock, oneWayMoving, ownParent;

		public bool isGrounded { get { return collisionState.below; } }
		public bool isOnOneWayPlatform { get; private set; }
		public bool hitWall { get { return collisionState.left || collisionState.right; } }

		void Awake()
		{
			_transform = transform;
			boxCollider = GetComponent<BoxCollider2D>();
		}

		public void OnTriggerEnter2D(Collider2D col)
		{
			if (onTriggerEnterEvent != null) onTriggerEnterEvent(col);
		}

		public void OnTriggerStay2D(Collider2D col)
		{
			if (onTriggerStayEvent != null) onTriggerStayEvent(col);
		}

		public void OnTriggerExit2D(Collider2D col)
		{
			if (onTriggerExitEvent != null) onTriggerExitEvent(col);
		}

		public void ResetCollisionFlags()
		{
			collisionState.reset();
			collisionState.wasGroundedLastFrame = false;
			isOnOneWayPlatform = false;
		}

		public void UnparentMovingBlock()
		{
			if (movingBlock != null && _transform.parent == movingBlock) _transform.SetParent(ownParent, true);
			movingBlock = null;
		}

		public void UnparentOneWayMoving()
		{
			if (oneWayMoving != null && _transform.parent == oneWayMoving) _transform.SetParent(ownParent, true);
			oneWayMoving = null;
		}

		// Moves by deltaMovement, shortened so the collider stops at the solid colliders of platformMask in its way.
		public void move(Vector3 deltaMovement)
		{
			collisionState.wasGroundedLastFrame = collisionState.below;
			collisionState.reset();
			isOnOneWayPlatform = false;
			hits.Clear();
			Collider2D ground = null;
			if (!ignoreCollisions)
			{
				Bounds b = boxCollider.bounds;
				float minX = b.min.x + skinWidth, maxX = b.max.x - skinWidth, minY = b.min.y + skinWidth, maxY = b.max.y - skinWidth;
				// There is no slope handling here, so a hit on any side ray stops horizontal
				// movement, whereas Prime31's controller climbs and descends slopes up to its
				// slopeLimit.
				if (deltaMovement.x != 0f)
				{
					bool right = deltaMovement.x > 0f;
					float x = right ? maxX : minX, length = Math.Abs(deltaMovement.x) + skinWidth;
					for (int i = 0; i < horizontalRayCount; i++)
					{
						RaycastHit2D hit = Cast(new Vector2(x, Lerp(minY, maxY, i, horizontalRayCount)), right ? Vector2.right : Vector2.left, length, platformMask);
						if (!hit) continue;
						length = Math.Abs(hit.point.x - x);
						deltaMovement.x = hit.point.x - x + (right ? -skinWidth : skinWidth);
						if (right) collisionState.right = true;
						else collisionState.left = true;
						hits.Add(hit);
					}
				}
				// The vertical rays run even when deltaMovement.y is 0, then pointing down with a
				// reach of skinWidth; Prime31's controller casts them only for non-zero vertical
				// movement.
				bool up = deltaMovement.y > 0f;
				float y = up ? maxY : minY, reach = Math.Abs(deltaMovement.y) + skinWidth;
				for (int i = 0; i < verticalRayCount; i++)
				{
					Vector2 origin = new Vector2(Lerp(minX, maxX, i, verticalRayCount) + deltaMovement.x, y);
					RaycastHit2D hit = Cast(origin, up ? Vector2.up : Vector2.down, reach, up ? (int)platformMask : platformMask | oneWayPlatformMask);
					if (!hit) continue;
					bool oneWay = (oneWayPlatformMask & (1 << hit.collider.gameObject.layer)) != 0;
					// A one-way platform holds only what was above it.
					if (oneWay && hit.distance < skinWidth - 0.001f) continue;
					reach = Math.Abs(hit.point.y - y);
					deltaMovement.y = hit.point.y - y + (up ? -skinWidth : skinWidth);
					if (up) collisionState.above = true;
					else
					{
						collisionState.below = true;
						isOnOneWayPlatform = oneWay;
						ground = hit.collider;
					}
					hits.Add(hit);
				}
			}
			_transform.position += deltaMovement;
			if (Time.deltaTime > 0f) velocity = deltaMovement / Time.deltaTime;
			collisionState.becameGroundedThisFrame = collisionState.below && !collisionState.wasGroundedLastFrame;
			Ride(ground);
			if (onControllerCollidedEvent != null)
			{
				foreach (RaycastHit2D hit in hits.ToArray()) onControllerCollidedEvent(hit);
			}
		}

		// Standing on a block tagged MovingBlock or a one-way platform makes it the parent; leaving it restores the old parent.
		void Ride(Collider2D ground)
		{
			Transform block = ground != null && ground.CompareTag("MovingBlock") ? ground.transform : null;
			Transform oneWay = ground != null && isOnOneWayPlatform ? ground.transform : null;
			if (block != movingBlock) UnparentMovingBlock();
			if (oneWay != oneWayMoving) UnparentOneWayMoving();
			Transform carrier = block ?? oneWay;
			if (carrier == null || _transform.parent == carrier) return;
			ownParent = _transform.parent;
			_transform.SetParent(carrier, true);
			movingBlock = block;
			oneWayMoving = oneWay;
		}

		static float Lerp(float from, float to, int i, int count)
		{
			return count < 2 ? (from + to) / 2f : from + (to - from) * i / (count - 1);
		}

		// The nearest solid collider on the ray, other than this one.
		RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, int mask)
		{
			RaycastHit2D best = default(RaycastHit2D);
			foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, direction, distance, mask))
			{
				if (hit.collider == boxCollider || hit.collider.isTrigger) continue;
				if (!best || hit.distance < best.distance) best = hit;
			}
			return best;
		}
	}
}
