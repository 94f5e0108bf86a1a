// Stand-in for UnityEngine.Networking.MessageBase (Unity networking, UNET). A subclass that does not
// override Serialize/Deserialize gets what UNET's weaver would generate: its public fields, base
// class first, in declaration order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity's own MessageBase has empty Serialize and Deserialize until the weaver overrides them;
    /// here they read public fields at run time by reflection, skip readonly ones, and recurse into
    /// arrays.
    /// </summary>
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
            foreach (FieldInfo f in Fields(GetType()))
                WriteValue(writer, f.FieldType, f.GetValue(this));
        }

        public virtual void Deserialize(NetworkReader reader)
        {
            foreach (FieldInfo f in Fields(GetType()))
                f.SetValue(this, ReadValue(reader, f.FieldType));
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != typeof(MessageBase); t = t.BaseType)
                chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly)
                        yield return f;
        }

        /// <summary>Arrays: a ushort length, then the items (null is sent as empty, as UNET does).</summary>
        private static void WriteValue(NetworkWriter w, Type t, object v)
        {
            if (t.IsArray)
            {
                Array items = (Array)v;
                int count = items == null ? 0 : items.Length;
                w.Write((ushort)count);
                for (int i = 0; i < count; i++)
                    WriteValue(w, t.GetElementType(), items.GetValue(i));
                return;
            }
            if (t.IsEnum)
            {
                w.WritePackedUInt64(unchecked((ulong)Convert.ToInt64(v)));
                return;
            }
            switch (v)
            {
                case bool x: w.Write(x); break;
                case byte x: w.Write(x); break;
                case sbyte x: w.Write(x); break;
                case char x: w.Write(x); break;
                case short x: w.Write(x); break;
                case ushort x: w.Write(x); break;
                case int x: w.Write(x); break;
                case uint x: w.Write(x); break;
                case long x: w.Write(x); break;
                case ulong x: w.Write(x); break;
                case float x: w.Write(x); break;
                case double x: w.Write(x); break;
                case Vector2 x: w.Write(x); break;
                case Vector3 x: w.Write(x); break;
                case Vector4 x: w.Write(x); break;
                case Quaternion x: w.Write(x); break;
                case Color x: w.Write(x); break;
                // Some types that UNET's weaver can serialize, such as Color32, Rect,
                // NetworkInstanceId, GameObject and nested structs, reach this throw in this stub.
                default:
                    if (t != typeof(string))
                        throw new InvalidOperationException("UNET cannot serialize a field of type " + t);
                    w.Write((string)v);
                    break;
            }
        }

        private static object ReadValue(NetworkReader r, Type t)
        {
            if (t.IsArray)
            {
                Array items = Array.CreateInstance(t.GetElementType(), r.ReadUInt16());
                for (int i = 0; i < items.Length; i++)
                    items.SetValue(ReadValue(r, t.GetElementType()), i);
                return items;
            }
            if (t.IsEnum)
                return Enum.ToObject(t, unchecked((long)r.ReadPackedUInt64()));
            if (t == typeof(string)) return r.ReadString();
            if (t == typeof(bool)) return r.ReadBoolean();
            if (t == typeof(byte)) return r.ReadByte();
            if (t == typeof(sbyte)) return r.ReadSByte();
            if (t == typeof(char)) return r.ReadChar();
            if (t == typeof(short)) return r.ReadInt16();
            if (t == typeof(ushort)) return r.ReadUInt16();
            if (t == typeof(int)) return r.ReadInt32();
            if (t == typeof(uint)) return r.ReadUInt32();
            if (t == typeof(long)) return r.ReadInt64();
            if (t == typeof(ulong)) return r.ReadUInt64();
            if (t == typeof(float)) return r.ReadSingle();
            if (t == typeof(double)) return r.ReadDouble();
            if (t == typeof(Vector2)) return r.ReadVector2();
            if (t == typeof(Vector3)) return r.ReadVector3();
            if (t == typeof(Vector4)) return r.ReadVector4();
            if (t == typeof(Quaternion)) return r.ReadQuaternion();
            if (t == typeof(Color)) return r.ReadColor();
            throw new InvalidOperationException("UNET cannot serialize a field of type " + t);
        }
    }
}
