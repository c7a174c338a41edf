/* Stand-in for the game's native library "cream" (the device's auth-code generator). It is not
   rebuilt: GenAuthCodeStr answers an empty code, which no server accepts as a valid one; the
   stand-in game server does not check it. Built by stubs/Stubs.csproj with the machine's cc. */
const char *GenAuthCodeStr(const char *input)
{
    (void)input;
    return "";
}
