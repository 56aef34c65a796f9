// Stand-in for fastJSON's static JSON class: reads and writes JSON through System.Text.Json, with fastJSON's shapes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace fastJSON
{
    public static class JSON
    {
        /// <summary>
        /// This stub never reads it, so unlike fastJSON, no setting in Parameters changes how
        /// values are read or written.
        /// </summary>
        public static JSONParameters Parameters = new JSONParameters();

        static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static readonly JsonWriterOptions writeOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly ConcurrentDictionary<Type, List<MemberInfo>> members = new ConcurrentDictionary<Type, List<MemberInfo>>();

        // Objects become Dictionary<string, object>, arrays List<object>, whole numbers long, others double.
        public static object Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, readOptions))
            {
                return ToValue(doc.RootElement);
            }
        }

        public static T ToObject<T>(string json)
        {
            return (T)ToObject(json, typeof(T));
        }

        public static object ToObject(string json, Type type)
        {
            return To(Parse(json), type);
        }

        public static string ToJSON(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, writeOptions))
                {
                    Write(w, obj);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        d[p.Name] = ToValue(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray())
                        l.Add(ToValue(i));
                    return l;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    if (e.TryGetInt64(out n))
                        return n;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        static object To(object v, Type t)
        {
            if (v == null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsInstanceOfType(v))
                return v;
            if (t == typeof(byte[]) && v is string)
                return Convert.FromBase64String((string)v);
            if (t.IsEnum)
                return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, Convert.ToInt64(v));
            if (t == typeof(string))
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            List<object> list = v as List<object>;
            if (list != null)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList r = t.IsArray ? Array.CreateInstance(et, list.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < list.Count; i++)
                {
                    if (t.IsArray)
                        r[i] = To(list[i], et);
                    else
                        r.Add(To(list[i], et));
                }
                return r;
            }
            Dictionary<string, object> dict = v as Dictionary<string, object>;
            if (dict != null && typeof(IDictionary).IsAssignableFrom(t))
            {
                Type[] kv = t.GetGenericArguments();
                IDictionary r = (IDictionary)Activator.CreateInstance(t);
                foreach (KeyValuePair<string, object> e in dict)
                    r[To(e.Key, kv[0])] = To(e.Value, kv[1]);
                return r;
            }
            if (dict != null)
            {
                object o = Activator.CreateInstance(t, true);
                foreach (MemberInfo m in Members(t))
                {
                    object x;
                    if (!dict.TryGetValue(m.Name, out x))
                        continue;
                    FieldInfo f = m as FieldInfo;
                    if (f != null)
                        f.SetValue(o, To(x, f.FieldType));
                    else
                        ((PropertyInfo)m).SetValue(o, To(x, ((PropertyInfo)m).PropertyType));
                }
                return o;
            }
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        // Public instance fields and read-write properties, the type's own and its bases'.
        static List<MemberInfo> Members(Type t)
        {
            return members.GetOrAdd(t, type =>
            {
                List<MemberInfo> l = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!f.IsInitOnly && names.Add(f.Name))
                        l.Add(f);
                foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && names.Add(p.Name))
                        l.Add(p);
                return l;
            });
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            if (v == null)
            {
                w.WriteNullValue();
                return;
            }
            switch (v)
            {
                case string s:
                    w.WriteStringValue(s);
                    return;
                case bool b:
                    w.WriteBooleanValue(b);
                    return;
                case char c:
                    w.WriteStringValue(c.ToString());
                    return;
                case double d:
                    w.WriteNumberValue(d);
                    return;
                case float f:
                    w.WriteNumberValue(f);
                    return;
                case decimal m:
                    w.WriteNumberValue(m);
                    return;
                case ulong u:
                    w.WriteNumberValue(u);
                    return;
                case byte[] bytes:
                    w.WriteStringValue(Convert.ToBase64String(bytes));
                    return;
                // Enums go out as their numbers, while fastJSON by default writes their names as
                // strings; To reads either form back.
                case Enum e:
                    w.WriteNumberValue(Convert.ToInt64(e));
                    return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry e in dict)
                    {
                        w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                        Write(w, e.Value);
                    }
                    w.WriteEndObject();
                    return;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (object o in list)
                        Write(w, o);
                    w.WriteEndArray();
                    return;
            }
            if (v.GetType().IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
                return;
            }
            // Types such as DateTime and Guid get here. fastJSON writes them as strings, but this
            // stub writes them as objects made of their public fields and read-write properties.
            w.WriteStartObject();
            foreach (MemberInfo m in Members(v.GetType()))
            {
                w.WritePropertyName(m.Name);
                FieldInfo f = m as FieldInfo;
                Write(w, f != null ? f.GetValue(v) : ((PropertyInfo)m).GetValue(v));
            }
            w.WriteEndObject();
        }
    }
}
