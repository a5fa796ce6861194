using System;

/// <summary>
/// Base of every Json* wire class; DomainSerializer hands parsed messages on as this type.
/// </summary>
[Serializable]
public class DomainObject
{
}
