// Stand-in for the IL2CPP interop runtime: the plug-in only names this namespace, so it holds one empty type.
namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector { }
}
