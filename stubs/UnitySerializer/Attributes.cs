// Stand-in for Unity Serializer's attributes (the Unity Serializer plug-in is not available): SerializeThis marks a field
// or property to store, SerializeAll stores all fields of a class, DoNotSerialize and DoNotSerializePublic leave fields
// out, DontStore leaves a component out of a saved level.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeThis : Attribute
{
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class SerializeAll : Attribute
{
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DoNotSerialize : Attribute
{
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class DoNotSerializePublic : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public class DontStore : Attribute
{
}
