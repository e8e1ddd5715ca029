/*
 * Declares the callback types for converting an input to a value and for writing an object to a
 * JsonWriter, in public generic and internal object-typed forms, plus a wrapper factory, a
 * Condition enum and a struct holding reflected member metadata.
 */
using System;


namespace LitJson
{
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    public delegate IJsonWrapper WrapperFactory();


    internal delegate object ImporterFunc(object input);

    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    internal struct PropertyMetadata
    {
        public System.Reflection.MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}
