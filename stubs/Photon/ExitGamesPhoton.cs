// Stand-in for Photon's client library (ExitGames.Client.Photon: Hashtable, PhotonPeer.RegisterType,
// OperationResponse) and for its wire format: our own small type-tagged binary encoding, length-prefixed
// frames on a TCP stream.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	public delegate byte[] SerializeMethod(object customObject);

	public delegate object DeserializeMethod(byte[] serializedCustomObject);

	// Photon's Hashtable: a missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; return TryGetValue(key, out value) ? value : null; }
			set { base[key] = value; }
		}
	}

	// Only named by IPunCallbacks.OnWebRpcResponse.
	public class OperationResponse
	{
	}

	public static class PhotonPeer
	{
		internal sealed class CustomType
		{
			public Type Type;
			public byte Code;
			public SerializeMethod Serialize;
			public DeserializeMethod Deserialize;
		}

		internal static readonly Dictionary<Type, CustomType> ByType = new Dictionary<Type, CustomType>();
		internal static readonly Dictionary<byte, CustomType> ByCode = new Dictionary<byte, CustomType>();

		// A type sent in RPCs travels as its code and the bytes serializeMethod makes of it.
		public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
		{
			var custom = new CustomType { Type = customType, Code = code, Serialize = serializeMethod, Deserialize = constructor };
			lock (ByType)
			{
				ByType[customType] = custom;
				ByCode[code] = custom;
			}
			// Always returns true and replaces any earlier entry for the same type or code, unlike
			// Photon, which returns false and keeps the first registration when the type or the
			// code is already registered.
			return true;
		}
	}

	// Encoding: a tag byte, then the value. Arrays and Dictionary<K,V> name their element types once;
	// elements of type object carry their own tags.
	internal static class Protocol
	{
		const byte Null = 0, Any = 9, Array = 10, Dict = 11, Hash = 12, Custom = 13;

		static readonly Type[] Types =
		{
			null, typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float),
			typeof(double), typeof(string), typeof(object)
		};

		public static byte[] Encode(object value)
		{
			var stream = new MemoryStream();
			Write(new BinaryWriter(stream), value);
			return stream.ToArray();
		}

		public static object Decode(byte[] data)
		{
			return Read(new BinaryReader(new MemoryStream(data)));
		}

		public static void WriteFrame(Stream stream, byte[] payload)
		{
			var frame = new byte[payload.Length + 4];
			BitConverter.GetBytes(payload.Length).CopyTo(frame, 0);
			payload.CopyTo(frame, 4);
			stream.Write(frame, 0, frame.Length);
		}

		// Null at the end of the stream.
		public static byte[] ReadFrame(Stream stream)
		{
			byte[] head = ReadExactly(stream, 4);
			return head == null ? null : ReadExactly(stream, BitConverter.ToInt32(head, 0));
		}

		static byte[] ReadExactly(Stream stream, int count)
		{
			var buffer = new byte[count];
			for (int read = 0; read < count; )
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0) return null;
				read += n;
			}
			return buffer;
		}

		static byte TagOf(Type type)
		{
			int index = System.Array.IndexOf(Types, type);
			return index > 0 ? (byte)index : Any;
		}

		static void Write(BinaryWriter w, object value)
		{
			if (value == null)
			{
				w.Write(Null);
				return;
			}
			Type type = value.GetType();
			byte tag = TagOf(type);
			PhotonPeer.CustomType custom;
			if (tag != Any)
			{
				w.Write(tag);
				WriteRaw(w, tag, value);
			}
			else if (value is Hashtable)
			{
				var table = (Hashtable)value;
				w.Write(Hash);
				w.Write(table.Count);
				foreach (var pair in table)
				{
					Write(w, pair.Key);
					Write(w, pair.Value);
				}
			}
			else if (type.IsArray && type.GetArrayRank() == 1)
			{
				var array = (System.Array)value;
				byte elementTag = TagOf(type.GetElementType());
				w.Write(Array);
				w.Write(elementTag);
				w.Write(array.Length);
				if (value is byte[])
					w.Write((byte[])value);
				else
					foreach (object element in array) WriteRaw(w, elementTag, element);
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				Type[] args = type.GetGenericArguments();
				byte keyTag = TagOf(args[0]), valueTag = TagOf(args[1]);
				var dictionary = (IDictionary)value;
				w.Write(Dict);
				w.Write(keyTag);
				w.Write(valueTag);
				w.Write(dictionary.Count);
				foreach (DictionaryEntry entry in dictionary)
				{
					WriteRaw(w, keyTag, entry.Key);
					WriteRaw(w, valueTag, entry.Value);
				}
			}
			else if (TryCustom(type, out custom))
			{
				byte[] data = custom.Serialize(value);
				w.Write(Custom);
				w.Write(custom.Code);
				w.Write(data.Length);
				w.Write(data);
			}
			else
			{
				throw new ArgumentException("Photon can't serialize type " + type + " (register it with PhotonPeer.RegisterType)");
			}
		}

		static void WriteRaw(BinaryWriter w, byte tag, object value)
		{
			switch (tag)
			{
				case 1: w.Write((bool)value); break;
				case 2: w.Write((byte)value); break;
				case 3: w.Write((short)value); break;
				case 4: w.Write((int)value); break;
				case 5: w.Write((long)value); break;
				case 6: w.Write((float)value); break;
				case 7: w.Write((double)value); break;
				case 8:
					w.Write(value == null);
					if (value != null) w.Write((string)value);
					break;
				default: Write(w, value); break;
			}
		}

		static object Read(BinaryReader r)
		{
			byte tag = r.ReadByte();
			switch (tag)
			{
				case Null:
					return null;
				case Hash:
				{
					var table = new Hashtable();
					for (int n = r.ReadInt32(); n > 0; n--)
					{
						object key = Read(r);
						table[key] = Read(r);
					}
					return table;
				}
				case Array:
				{
					byte elementTag = r.ReadByte();
					int length = r.ReadInt32();
					if (elementTag == 2) return r.ReadBytes(length);
					// Elements whose tag is object (Any) come back as an object[] here, so an
					// array of Hashtables or of a registered custom type arrives as object[],
					// unlike Photon, which returns an array of the element type.
					var array = System.Array.CreateInstance(Types[elementTag], length);
					for (int i = 0; i < length; i++) array.SetValue(ReadRaw(r, elementTag), i);
					return array;
				}
				case Dict:
				{
					byte keyTag = r.ReadByte(), valueTag = r.ReadByte();
					var dictionary = (IDictionary)Activator.CreateInstance(
							typeof(Dictionary<,>).MakeGenericType(Types[keyTag], Types[valueTag]));
					for (int n = r.ReadInt32(); n > 0; n--)
					{
						object key = ReadRaw(r, keyTag);
						dictionary.Add(key, ReadRaw(r, valueTag));
					}
					return dictionary;
				}
				case Custom:
				{
					byte code = r.ReadByte();
					byte[] data = r.ReadBytes(r.ReadInt32());
					PhotonPeer.CustomType custom;
					lock (PhotonPeer.ByType)
					{
						if (!PhotonPeer.ByCode.TryGetValue(code, out custom))
							throw new InvalidDataException("Photon received unregistered custom type " + code);
					}
					return custom.Deserialize(data);
				}
				default:
					return ReadRaw(r, tag);
			}
		}

		static object ReadRaw(BinaryReader r, byte tag)
		{
			switch (tag)
			{
				case 1: return r.ReadBoolean();
				case 2: return r.ReadByte();
				case 3: return r.ReadInt16();
				case 4: return r.ReadInt32();
				case 5: return r.ReadInt64();
				case 6: return r.ReadSingle();
				case 7: return r.ReadDouble();
				case 8: return r.ReadBoolean() ? null : r.ReadString();
				default: return Read(r);
			}
		}

		static bool TryCustom(Type type, out PhotonPeer.CustomType custom)
		{
			lock (PhotonPeer.ByType) return PhotonPeer.ByType.TryGetValue(type, out custom);
		}
	}
}
