using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CielaSpike
{
	/// <summary>
	/// Ninja - contains static object which you can use to jump Main thread or Background
	/// </summary>
	/// <example>
	/// // to jump back to the Unity (main) thread:
	/// yield return Ninja.JumpToUnity; 
	/// 
	/// // to jump back to background (worker) thread:
	/// yield return Ninja.JumpBack;
	/// </example>
	public static class Ninja
	{
		public static readonly object JumpToUnity;
		public static readonly object JumpBack;

		static Ninja()
		{
			JumpToUnity = new object();
			JumpBack = new object();
		}
	}

	/// <summary>
	/// Extension to the MonoBehaviour - methods for starting Coroutines on Task and waiting for results.
	/// </summary>
	public static class ThreadNinjaMonoBehaviourExtensions
	{
		/// <summary>
		/// Starts the coroutine as Task. The coroutine is started automatically as MonoBehaviour's coroutine. 
		/// Usage of Task object you can determine if coroutine is still running or check what the return value is, like in .NET async-await pattern
		/// </summary>
		/// <param name="behaviour">The MonoBehaviour which is used to start a Coroutine</param>
		/// <param name="routine">The IEnumerator routine of the coroutine</param>
		/// <param name="task">The out argument which will contain the Task object</param>
		/// <returns>A coroutine with returned value from it</returns>
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
		{
			task = new Task(routine);
			return behaviour.StartCoroutine(task);
		}

		/// <summary>
		/// Convinient method to start the coroutine as Task. To read more about it, check out StartCoroutineAsync(MonoBehaviour, IEnumerator, out Task) method.
		/// </summary>
		/// <param name="behaviour">The MonoBehaviour which is used to start a Coroutine</param>
		/// <param name="routine">The IEnumerator routine of the coroutine</param>
		/// <returns>A coroutine with returned value from it</returns>
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			Task t;
			return behaviour.StartCoroutineAsync(routine, out t);
		}
	}
}
