/*
 * Provides string-backed, enum-like values. Each closed type T keeps its own static cache that
 * maps an id to one shared T instance. Parse and GetValues go through GetValue, which creates and
 * caches instances on first use, while IsDefined and GetNames only inspect T's public properties
 * by reflection.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;

public abstract class PartialEnumBase {
	protected PartialEnumBase() {
	}

	protected abstract string Id { get; set; }
}

public class PartialEnum<T> : PartialEnumBase where T : PartialEnumBase, new() {
	private static readonly Dictionary<string, T> Values = new Dictionary<string, T>();

	public PartialEnum() {
	}

	public PartialEnum(string id) {
		Id = id;
	}

	protected override string Id { get; set; }

	public override string ToString() {
		return Id;
	}

	/// <summary>
	/// Any id is accepted. The first request builds new T() and sets the protected Id through
	/// reflection, and later requests return the same instance, so values for one id compare equal
	/// by reference.
	/// </summary>
	protected static T GetValue(string id) {
		T value;
		if (!Values.TryGetValue(id, out value)) {
			value = new T();
			typeof(T).InvokeMember("Id",
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty,
				null, value, new object[] { id });
			Values.Add(id, value);
		}

		return value;
	}


    // ======================== Static-basic methods ========================

    public static bool IsDefined(string name) {
        Type type = typeof(T);

        // Getting only public static props.
        PropertyInfo[] ps = type.GetProperties(BindingFlags.Public | BindingFlags.Static);
        for (int i = 0; i < ps.Length; i++) {
            if (ps[i].PropertyType == type) {
                Debug.Log(ps[i].Name);
                if (ps[i].Name == name) {
                    return true;
                }
            }
        }

        // If failed find result.
        return false;
    }

	public static T Parse(string id) {
		return GetValue(id);
	}

	/// <summary>
	/// GetProperties() with no flags lists every public instance and static property of T, whatever
	/// its type.
	/// </summary>
	public static string[] GetNames() {
		PropertyInfo[] infos = typeof(T).GetProperties();
		string[] names = new string[infos.Length];
		for (int i = 0; i < infos.Length; i++) {
			names[i] = infos[i].Name;
		}
		return names;
	}

	public static T[] GetValues() {
		PropertyInfo[] infos = typeof(T).GetProperties();
		T[] values = new T[infos.Length];
		for (int i = 0; i < infos.Length; i++) {
			values[i] = GetValue(infos[i].Name);
		}
		return values;
	}
}
