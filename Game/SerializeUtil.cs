/*
 * Builds the BinaryFormatter used for save data. A surrogate selector is attached that writes an
 * engine Color as four floats under the keys r, g, b and a, and rebuilds the Color from those same
 * keys on read.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// The formatter for save files. Engine value types held by the save classes are written through
/// surrogates, as they are not serializable themselves.
/// </summary>
public static class SerializeUtil
{
	private class ColorSurrogate : ISerializationSurrogate
	{
		//------------------------------------------------------------------------//
		public void GetObjectData(object _obj, SerializationInfo _info, StreamingContext _context)
		{
			// The cast assumes the selector routes only Color values here, because the surrogate
			// is registered for that type alone.
			Color color = (Color)_obj;
			_info.AddValue("r", color.r);
			_info.AddValue("g", color.g);
			_info.AddValue("b", color.b);
			_info.AddValue("a", color.a);
		}

		//------------------------------------------------------------------------//
		public object SetObjectData(object _obj, SerializationInfo _info, StreamingContext _context, ISurrogateSelector _selector)
		{
			// The keys must match the ones GetObjectData wrote, since SerializationInfo throws
			// when a key is absent. Renaming a key therefore stops older save streams from
			// loading.
			return new Color(_info.GetSingle("r"), _info.GetSingle("g"), _info.GetSingle("b"), _info.GetSingle("a"));
		}
	}

	//------------------------------------------------------------------------//
	public static BinaryFormatter CreateBinaryFormatter()
	{
		SurrogateSelector selector = new SurrogateSelector();
		// StreamingContextStates.All makes the surrogate apply whatever context the formatter
		// serializes under.
		selector.AddSurrogate(typeof(Color), new StreamingContext(StreamingContextStates.All), new ColorSurrogate());

		BinaryFormatter formatter = new BinaryFormatter();
		formatter.SurrogateSelector = selector;

		return formatter;
	}
}
