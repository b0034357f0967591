// Stand-in for the Unity engine: Resources, reading the data assets from JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// An asset is `<root>/<name>.json`, one JSON object whose members set the asset's public and
	/// [SerializeField] fields by name. A field of an asset type takes the name of another asset file
	/// (ScriptableObject, controller) or of a piece of art, which is a blank placeholder of that name.
	/// </summary>
	public static class Resources
	{
		private static string s_RootFolder = "Resources";
		private static Dictionary<string, Object> s_AssetMap = new Dictionary<string, Object>();
		private static Dictionary<(Type, string), Object> s_PlaceholderMap = new Dictionary<(Type, string), Object>();

		/// <summary>
		/// Stand-in only: the folder the assets are read from.
		/// </summary>
		public static void SetRootFolder(string _path)
		{
			s_RootFolder = _path;
		}

		internal static void ClearCache()
		{
			s_AssetMap.Clear();
			s_PlaceholderMap.Clear();
		}

		public static T Load<T>(string _path) where T : Object
		{
			return Load(_path, typeof(T)) as T;
		}

		/// <summary>
		/// Each asset is read once; later loads get the same object.
		/// </summary>
		public static Object Load(string _path, Type _type)
		{
			Object asset;
			if (!s_AssetMap.TryGetValue(_path, out asset))
			{
				string file = Path.Combine(s_RootFolder, _path + ".json");
				if (!File.Exists(file))
				{
					return null;
				}
				asset = typeof(RuntimeAnimatorController).IsAssignableFrom(_type) ? new RuntimeAnimatorController() : ScriptableObject.CreateInstance(_type);
				asset.name = Path.GetFileName(_path);
				// Kept before its fields are read, so assets may name each other in a cycle.
				s_AssetMap.Add(_path, asset);
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
				{
					ReadFields(asset, document.RootElement);
				}
			}
			return asset;
		}

		private static void ReadFields(object _target, JsonElement _json)
		{
			for (Type type = _target.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					JsonElement value;
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && _json.TryGetProperty(field.Name, out value))
					{
						field.SetValue(_target, ReadValue(value, field.FieldType));
					}
				}
			}
		}

		private static object ReadValue(JsonElement _json, Type _type)
		{
			if (_json.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			if (_type == typeof(string))
			{
				return _json.GetString();
			}
			if (_type == typeof(bool))
			{
				return _json.GetBoolean();
			}
			if (_type.IsEnum)
			{
				return Enum.Parse(_type, _json.GetString());
			}
			if (_type.IsPrimitive)
			{
				return Convert.ChangeType(_json.GetDouble(), _type, CultureInfo.InvariantCulture);
			}
			if (_type.IsArray)
			{
				Type element_type = _type.GetElementType();
				Array array = Array.CreateInstance(element_type, _json.GetArrayLength());
				int index = 0;
				foreach (JsonElement item in _json.EnumerateArray())
				{
					array.SetValue(ReadValue(item, element_type), index++);
				}
				return array;
			}
			if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(_type);
				foreach (JsonElement item in _json.EnumerateArray())
				{
					list.Add(ReadValue(item, _type.GetGenericArguments()[0]));
				}
				return list;
			}
			if (typeof(Object).IsAssignableFrom(_type))
			{
				return ReadAsset(_json.GetString(), _type);
			}
			// A [Serializable] class or a struct (Color, vectors): a JSON object of its fields.
			object value = Activator.CreateInstance(_type, true);
			ReadFields(value, _json);
			return value;
		}

		private static Object ReadAsset(string _name, Type _type)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(_type) || typeof(RuntimeAnimatorController).IsAssignableFrom(_type))
			{
				return Load(_name, _type);
			}
			// Scene objects and prefabs are not data.
			if (typeof(GameObject).IsAssignableFrom(_type) || typeof(Component).IsAssignableFrom(_type))
			{
				return null;
			}
			Object placeholder;
			if (!s_PlaceholderMap.TryGetValue((_type, _name), out placeholder))
			{
				placeholder = (Object)Activator.CreateInstance(_type, true);
				placeholder.name = _name;
				s_PlaceholderMap.Add((_type, _name), placeholder);
			}
			return placeholder;
		}
	}
}
