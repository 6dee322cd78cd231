// host/: the part of the Unity host that loads the game's scenes and runs its frames.
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
