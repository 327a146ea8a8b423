/*
 * Declares the serialization contracts. The internal ICustomSerialize family describes pluggable
 * handlers that break an object of a given type into string-keyed entries, object-keyed entries or
 * a plain sequence, each value paired with its type, and later refill a ref object from the same
 * shape, with DeserializeType naming the types to expect. Alongside are the output formats,
 * conversion to a single value, element deserializers that create or fill objects, and a socket
 * that exchanges byte messages.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Fraction = System.Int64;
using LayoutKind = System.Runtime.InteropServices.LayoutKind;
using zaldarel.Geometry;
using zaldarel.Geometry2D;
using zaldarel.Geometry.Triangle;

namespace zaldarel{
    internal interface ICustomSerializeAsStringDictionary : ICustomSerialize{
        IEnumerable<(string,object,Type)> Serialize(object o,Type type);
        IEnumerable<Type> DeserializeType(Type type);
        void Deserialize(Type type,ref object o,IEnumerable<(string,object)> enumerable);
    }
    internal interface ICustomSerializeAsDictionary : ICustomSerialize{
        IEnumerable<(object,object,Type)> Serialize(object o,Type type);
        IEnumerable<(Type,Type)> DeserializeType(Type type);
        void Deserialize(Type type,ref object o,IEnumerable<(object,object)> enumerable);
    }
    internal interface ICustomSerializeAsArray : ICustomSerialize{
        IEnumerable<(object,Type)> Serialize(object o,Type type);
        IEnumerable<Type> DeserializeType(Type type);
        void Deserialize(Type type,ref object o,IEnumerable<object> enumerable);
    }
    /// <summary>
    /// Base of all three handler shapes, giving a countable flag and a priority for a given type.
    /// </summary>
    internal interface ICustomSerialize{
        bool IsCountable{get;}
        int SerializablePriority(Type type);
    }

    public enum SerializeType{
        Binary, Json,Dictionary
    }

    public interface ISerializeAsType<T>{
        T Serialize();
    }

    public interface IElementDeserializer{
        object DeserializeNew(Type type);
        void DeserializeExist(Type type,ref object o);
    }

    public interface ISocket{
        /// <summary>write msg</summary>
        /// <returns>not if connection is collapse</returns>
        bool Write(byte[] msg);
        /// <summary>availability check</summary>
        bool IsOnline();
        void Dispose();
        /// <summary>time of last reading.when connection is collapse, return -1</summary>
        long NoMessageInMilliseconds();
    }

}
