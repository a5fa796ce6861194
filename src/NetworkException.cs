using System;

/// <summary>
/// Thrown by DomainSerializer for a message it cannot read.
/// </summary>
public class NetworkException : Exception
{
    public NetworkException(string message) : base(message)
    {
    }
}
