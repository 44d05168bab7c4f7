// Stands in for Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior (package not served):
// runs Command when the attached view raises the event named EventName, through the Prism stand-in's behaviour.
namespace Xamarin.CommunityToolkit.Behaviors
{
	public class EventToCommandBehavior : Prism.Behaviors.EventToCommandBehavior
	{
	}
}
