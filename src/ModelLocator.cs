/*
 * Creates one instance per requested type on first request with its parameterless constructor,
 * caches it in a shared dictionary, and returns that same instance afterwards until Cleanup
 * disposes the disposable ones and empties the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

static class ModelLocator {
private static Dictionary<Type, object> m_instances;
public static T GetModelInstance<T>() {
	if (m_instances == null) {
		m_instances = new Dictionary<Type, object>();
	}

	Type requestedType = typeof( T );
	object instance = null;
	m_instances.TryGetValue( requestedType, out instance );

	if (instance == null) {
		instance = Activator.CreateInstance<T>();
		m_instances.Add( requestedType, instance );
	}

	return (T) instance;
}

/// <summary>
/// Disposes all model instances and clears the locator
/// </summary>
public static void Cleanup() 
{
	Debug.Log( "ModelLocator::cleanup" );
	if (m_instances == null) return;
	foreach(KeyValuePair<Type, object> obj in m_instances) {
		if(obj.Value is IDisposable) {
			(obj.Value as IDisposable).Dispose();
		}
	}

	// After clearing, the next request for any type builds a new instance.
	m_instances.Clear();
}
}
