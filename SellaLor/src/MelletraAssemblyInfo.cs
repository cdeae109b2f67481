internal class MelletraAssemblyInfo
{
    public const string Version = "4.0.5931.38908";
}
