/*
 * Exposes a static SendMessageFromPrimary method that takes a CloudMessage and has an empty body.
 */
using SELTEZA.CloudMessaging;

public class ZalrilixControllerPrimaryRelayWrapper
{
	public static void SendMessageFromPrimary(CloudMessage message)
	{
	}
}
