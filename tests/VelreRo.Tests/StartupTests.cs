using System;
using System.Reflection;
using Optimum.Library;
using Xunit;

namespace VelreRo.Tests
{
    /// <summary>
    /// VelreRo's own classes, reached the way the program reaches them: Startup.Main with the
    /// command line, the Connect dialog's OK. Needs a display (Xvfb).
    /// </summary>
    public class StartupTests
    {
        static readonly Assembly VelreRo = Assembly.Load("VelreRo");

        static string RunBackupMode(params string[] args)
        {
            ExtensionMethods.SetMachineRegistryValue(@"Software\Torbeto\DBA", "LastBackupErrors", "-");
            VelreRo.GetType("VelreRo.Startup").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            return ExtensionMethods.GetMachineRegistryValue(@"Software\Torbeto\DBA", "LastBackupErrors");
        }

        [Fact]
        public void SwitchesThatMustStandAloneAreRefused()
        {
            Assert.Equal("Be parametro -s yra nurodytų ir kitų parametrų.", RunBackupMode("-s", "-b", "-psecret"));
            Assert.Equal("Be parametro -o yra nurodytų ir kitų parametrų.", RunBackupMode("-o", "-b", "-psecret"));
        }

        [Fact]
        public void BackupNeedsThePassword()
        {
            Assert.Equal("Nurodytas parametras -b, tačiau nenurodytas parameteras -p.", RunBackupMode("-b"));
        }

        static Exception PressConnect(string password)
        {
            var connect = (DialogForm)Activator.CreateInstance(VelreRo.GetType("VelreRo.Connect"), true);
            var box = (TextBox)connect.GetType().GetField("userPassword", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
            box.Text = password;
            try
            {
                connect.GetType().GetMethod("ProcessOkButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connect, null);
                return null;
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException;
            }
        }

        [Fact]
        public void ConnectShowsWhyItCouldNotConnect()
        {
            var server = (Server)VelreRo.GetType("VelreRo.Main").GetProperty("Server", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            Assert.Equal("Nenurodytas slaptažodis.", PressConnect("").Message);
            Assert.NotNull(PressConnect("no server listens"));
            Assert.False(server.Connected);
        }
    }
}
