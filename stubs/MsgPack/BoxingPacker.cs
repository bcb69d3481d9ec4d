// Stand-in for the MsgPack library's BoxingPacker, handing on to the MessagePack package. Unpack
// gives List<object>, Dictionary<string, object>, int for integers that fit, bool, string, null.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using MessagePack;

namespace MsgPack
{
	public class BoxingPacker
	{
		public byte[] Pack(object value)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, value);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public object Unpack(byte[] data)
		{
			var reader = new MessagePackReader(data);
			return Read(ref reader);
		}

		static void Write(ref MessagePackWriter writer, object value)
		{
			switch (value) {
				case null: writer.WriteNil(); break;
				case string s: writer.Write(s); break;
				case bool b: writer.Write(b); break;
				case float f: writer.Write(f); break;
				case double d: writer.Write(d); break;
				case IDictionary map:
					writer.WriteMapHeader(map.Count);
					foreach (DictionaryEntry entry in map) { Write(ref writer, entry.Key); Write(ref writer, entry.Value); }
					break;
				case IList list:
					writer.WriteArrayHeader(list.Count);
					foreach (object item in list) Write(ref writer, item);
					break;
				default: writer.Write(Convert.ToInt64(value)); break;
			}
		}

		static object Read(ref MessagePackReader reader)
		{
			switch (reader.NextMessagePackType) {
				case MessagePackType.Nil: reader.ReadNil(); return null;
				case MessagePackType.Boolean: return reader.ReadBoolean();
				case MessagePackType.String: return reader.ReadString();
				case MessagePackType.Float: return reader.ReadDouble();
				case MessagePackType.Integer:
					long n = reader.ReadInt64();
					return n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n;
				case MessagePackType.Array:
					int count = reader.ReadArrayHeader();
					var list = new List<object>(count);
					for (int i = 0; i < count; i++) list.Add(Read(ref reader));
					return list;
				case MessagePackType.Map:
					int pairs = reader.ReadMapHeader();
					var map = new Dictionary<string, object>(pairs);
					for (int i = 0; i < pairs; i++) { string key = Convert.ToString(Read(ref reader)); map[key] = Read(ref reader); }
					return map;
				default: throw new InvalidOperationException("Unsupported MsgPack type " + reader.NextMessagePackType);
			}
		}
	}
}
