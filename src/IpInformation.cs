using System;

/// The part of the country web service's reply that the game reads.
[Serializable]
public class IpInformation
{
    public string countryCode;
}
