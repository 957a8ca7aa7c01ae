// Stand-in for the outside HTTP services (see README).
// Usage: dotnet run --project stubs/OutsideServices -- --urls http://127.0.0.1:5090
namespace OutsideServices;

internal static class Program
{
    private static void Main(string[] args) => OutsideServicesApp.Build(args).Run();
}
