/*
 * A wave with speed 0 that oscillates in place inside a circle. It is a cosine falloff, 1 at the
 * centre and 0 at the radius, multiplied by a sine of the time since spawn and by decay.
 */
using System;
using UnityEngine;

namespace Sheepsh
{
	public class StandingWave : Wave
	{
		public float radiusSquared;
		public float frequency;
		public float waveMagnitudeScale;

		public StandingWave(Type type, Vector2 position, float lifetime, float waveScale, float radius, float frequency, float waveMagnitudeScale = 1.0f)
		: base(type, position, lifetime, 0.0f, waveScale)
		{
			this.radiusSquared = radius * radius;
			this.frequency = frequency;
			this.waveMagnitudeScale = waveMagnitudeScale;
		}

		protected override float CalculateInternal(float squaredMagnitude, float waveDistance, float decay)
		{
			if (squaredMagnitude > radiusSquared)
			{
				return 0.0f;
			}

			// The falloff uses squared distance, so it is not linear in distance. At half the
			// radius the ratio is 0.25, which gives 0.5·(cos(π/4)+1), about 0.85.
			return (float)(0.5 * (Math.Cos(squaredMagnitude * Mathf.PI / radiusSquared) + 1.0) *
				-Math.Sin((Time.time - BirthLifetime) * frequency)) * decay;		
		}
	}
}
