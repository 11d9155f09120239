/*
 * Base for one wave in the height field. It holds the spawn position in grid coordinates, the
 * spawn time, lifetime, speed, scale and flag type. Calculate works out how far the front has
 * travelled and the linear fade, then passes the squared distance to the subclass's
 * CalculateInternal and scales the result.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Sheepsh
{
	public abstract class Wave
	{
		protected abstract float CalculateInternal(float squaredMagnitude, float waveDistance, float decay);

		public Wave(Type type, Vector2 position, float lifetime, float speed, float waveScale)
		{
			Position = position;
			BirthLifetime = Time.time;
			Lifetime = lifetime;
			Speed = speed;
			WaveType = type;
			Scale = waveScale;
		}

		public Type WaveType { get; private set; }
		public bool IsOfType(Type type)
		{
			// True only when every flag in type is set on the wave, so None matches any wave.
			return ((type & WaveType) == type);
		}

		public bool IsDead()
		{
			float currentLifetime = Time.time - BirthLifetime;
			return (currentLifetime >= Lifetime);
		}

		public float GetTimeSinceSpawned()
		{
			return Time.time - BirthLifetime;
		}

		public float GetCurrentDecayedStrength()
		{
			// Falls linearly from 1 at spawn to 0 at the end of the lifetime. For example, 2 s
			// into a 4 s lifetime gives 0.5.
			return 1.0f - (GetTimeSinceSpawned() / Lifetime);
		}

		public float Calculate(Vector2 pos)
		{
			float waveDistance = GetTimeSinceSpawned() * Speed;
			Vector2 dir = pos - Position;
			return Scale * CalculateInternal(dir.sqrMagnitude, waveDistance, GetCurrentDecayedStrength());
		}

		public Vector2 Position;
		public Vector3 WorldPosition;
		public float BirthLifetime;
		public float Lifetime;
		public float Speed;
		public float Scale;

		[System.Flags]
		public enum Type
		{
			None = 0,
			Jumping = 1 << 0,
			Scary = 1 << 1,
		}
	}
}
