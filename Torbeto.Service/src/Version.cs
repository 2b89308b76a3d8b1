/// <summary>
/// Holds fixed release constants and reads licence-related values from the Settings table through
/// DbServer.Main. DbVersion returns the Version column, or null on any exception. The parameterless
/// UnHashLicence reads AdtCmpName and passes it to the overload. The overload calls DecodeHash on
/// an Encode built from PartKey and ReleaseYear. It returns the text after the first four
/// characters only when those characters parse to ReleaseYear; an empty result, a year mismatch or
/// any exception gives null.
/// </summary>
public static class Version
{
    public static int DemoDays { get { return 2; } }

    public static int ReleaseYear { get { return 2014; } }

    public static string PartKey { get { return "12.4TY"; } }

    public static string ClientVersion { get { return "14.0"; } }

    public static string DbVersion
    {
        get
        {
            try
            {
                return LantaVio.DbServer.Main.GetDataCell("select Version from Settings").ToString();
            }
            catch
            {
                return null;
            }
        }
    }

    public static string UnHashLicence()
    {
        try
        {
            return UnHashLicence(LantaVio.DbServer.Main.GetDataCell("select AdtCmpName from Settings").ToString());
        }
        catch
        {
            return null;
        }
    }

    public static string UnHashLicence(string licence)
    {
        try
        {
            string hash;
            var ecode = new Torbeto.Tools.Encode(PartKey, ReleaseYear.ToString());

            hash = ecode.DecodeHash(licence);

            if (hash != "")
            {
                var releaseYear = int.Parse(hash.Substring(0, 4));

                if (releaseYear == ReleaseYear)
                {
                    return hash.Substring(4);
                }

                return null;
            }

            return null;
        }
        catch
        {
            return null;
        }

    }
}
