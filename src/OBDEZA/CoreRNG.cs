/*
 * Exposes one shared CoreRNG, created statically; all behaviour comes from RNG.
 */
using UnityEngine;

namespace OBDEZA
{
	public class CoreRNG : RNG
	{
		public static CoreRNG Instance = new CoreRNG();
	}
}
