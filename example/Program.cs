// The start: does the host's part (builds the scenes as the editor holds them, steps frames, presses keys).
public static class Program
{
    public static void Main(string[] _args)
    {
        MenuDemo.Run();
        SurvivalDemo.Run();
    }
}
