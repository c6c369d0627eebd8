// Stand-in for InputKit.Maui: the app uses none of its controls, so there is no handler to add.
namespace InputKit.Handlers
{
    public static class HandlersCollectionExtensions
    {
        public static IMauiHandlersCollection AddInputKitHandlers(this IMauiHandlersCollection handlers) => handlers;
    }
}
