using System;
namespace R2API.Utils {
    //ManualNetworkRegistrationAttribute may be used to ensure that a NetworkedBehavior won't be registered twice.
    //This is done for you if you copy this namespace to your mod.
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute { }
}
namespace EnigmaticThunder.Util //manually renamed to this for this mod
{
    //ManualNetworkRegistrationAttribute may be used to ensure that a NetworkedBehavior won't be registered twice.
    //This is done for you if you copy this namespace to your mod.
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute { }
}
