// Stands in for the engine's events (UnityEngine.Events: UnityEvent with scene listeners) and event system
// (UnityEngine.EventSystems: EventSystem, PointerEventData, pointer handler interfaces).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	/// <summary>
	/// A listener set up with the scene (the inspector's kind): a method by name on a target, with the event's arguments
	/// or one fixed argument. It is copied with the object, so a clone's listener calls the clone's part.
	/// </summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public int argumentKind;
		public Object objectArgument;
		public string stringArgument;
		public float floatArgument;
		public int intArgument;
		public bool boolArgument;

		internal object[] Arguments(object[] eventArgs)
		{
			switch (argumentKind)
			{
				case 1: return new object[] { objectArgument };
				case 2: return new object[] { stringArgument };
				case 3: return new object[] { floatArgument };
				case 4: return new object[] { intArgument };
				case 5: return new object[] { boolArgument };
				default: return eventArgs;
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		/// <summary>
		/// Host: adds a scene listener (target.methodName(argument), or with the event's own arguments when none).
		/// </summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			PersistentCall call = new PersistentCall();
			call.target = target;
			call.methodName = methodName;
			if (argument is Object o)
			{
				call.argumentKind = 1;
				call.objectArgument = o;
			}
			else if (argument is string str)
			{
				call.argumentKind = 2;
				call.stringArgument = str;
			}
			else if (argument is float f)
			{
				call.argumentKind = 3;
				call.floatArgument = f;
			}
			else if (argument is int i)
			{
				call.argumentKind = 4;
				call.intArgument = i;
			}
			else if (argument is bool b)
			{
				call.argumentKind = 5;
				call.boolArgument = b;
			}
			else if (argument != null)
			{
				throw new ArgumentException("A scene listener takes an Object, string, float, int or bool argument.");
			}
			persistentCalls.Add(call);
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				if (call.target == null)
				{
					continue;
				}
				object[] use = call.Arguments(args);
				MethodInfo method = null;
				foreach (MethodInfo m in call.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					if (m.Name == call.methodName && (m.GetParameters().Length == use.Length || (method == null && m.GetParameters().Length == 0)))
					{
						method = m;
					}
				}
				if (method == null)
				{
					throw new MissingMethodException(call.target.GetType().Name, call.methodName);
				}
				method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : use, null);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void Invoke()
		{
			InvokePersistent(new object[0]);
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public int pixelDragThreshold = 5;
	}

	public class PointerEventData
	{
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
