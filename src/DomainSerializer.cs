/*
 * Turns a raw network line into a typed message. The first three characters pick the JSON payload
 * type, the text after a one-character separator is parsed with Unity's JsonUtility, and the label
 * and object are returned together in a wrapper. WebConnection.Update relies on that label to cast
 * the object back to its JSON type.
 */
using UnityEngine;

public class DomainObjectWrapper
{
	public DomainObject DomainObject {get; set;}
	public string Label {get; set;}

	public DomainObjectWrapper( string label, DomainObject domainObject)
	{
		Label = label;
		this.DomainObject = domainObject;
	}
}

public class DomainSerializer
{
	public DomainObjectWrapper ParseJSON( string message )
	{
		// At least a three-character label, a separator and one data character are needed, so
		// anything under 5 characters is rejected; "RD0:x" is the shortest line that passes.
		if( message.Length < 5 )
		{
			throw new NetworkException("Unsupported message received: "+message);
		}

		// Decode into correct object
		string label = message.Substring(0,3);
		// Character 3 is skipped without being checked; the GetJson methods write ':' there, as in
		// "VD0:{...}".
		string data = message.Substring(4);
		DomainObject domainObject = null;

		switch (label)
		{
			// Labels are matched against each class's TAG constant; the PlayerLocation tag is
			// parsed as JsonBlockLocation.
			case PlayerLocation.TAG:
				domainObject = JsonUtility.FromJson<JsonBlockLocation>(data);
				break;
			case PlayerMovement.TAG:
				domainObject = JsonUtility.FromJson<JsonPlayerMovement>(data);
				break;
			case ClientData.TAG:
				domainObject = JsonUtility.FromJson<JsonClientData>(data);
				break;
			case GameData.TAG:
				domainObject = JsonUtility.FromJson<JsonGameData>(data);
				break;
			case AIRoamingLocation.TAG:
				domainObject = JsonUtility.FromJson<JsonAIRoamingLocation>(data);
				break;
			case LobbyAction.TAG:
				domainObject = JsonUtility.FromJson<JsonLobbyAction>(data);
				break;
			case RoundData.TAG:
				domainObject = JsonUtility.FromJson<JsonRoundData>(data);
				break;
			case MinionBundle.TAG:
				domainObject = JsonUtility.FromJson<JsonMinionBundle>(data);
				break;
			case MapData.TAG:
				domainObject = JsonUtility.FromJson<JsonMapData>(data);
				break;
			case VaultData.TAG:
				domainObject = JsonUtility.FromJson<JsonVaultData>(data);
				break;
			case StatisticData.TAG:
				domainObject = JsonUtility.FromJson<JsonStatisticData>(data);
				break;
			case HealthData.TAG:
				domainObject = JsonUtility.FromJson<JsonHealthData>(data);
				break;
			// An unknown label throws rather than returning a wrapper with a null object.
			default: 
				throw new NetworkException( "Unsupported message received: "+label+" message "+message );
		}

		return new DomainObjectWrapper(label,domainObject);
	}

}
