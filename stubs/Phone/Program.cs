// The phone that the Android device stand-in plays: starts DocuApp.Droid's MainLauncher activity.
using System.Reflection;

DeviceStandIn.Phone.Run(Assembly.Load("DocuApp.Droid"), args);
