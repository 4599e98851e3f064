using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// The account server stand-in, started once for all tests as a subprocess of its built dll on a free port, with
/// verification codes required; what it prints (its mails) is kept.
/// </summary>
static class AccountServerProcess
{
	static readonly StringBuilder s_output = new StringBuilder();
	static readonly Lazy<string> s_address = new Lazy<string>(start);

	/// <summary>
	/// "127.0.0.1:port", for Options.MasterServerIp.
	/// </summary>
	internal static string address => s_address.Value;

	internal static string output { get { lock (s_output) return s_output.ToString(); } }

	static string start()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		string dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "AccountServer", "bin")), "AccountServer.dll");
		Process p = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --verify") { RedirectStandardOutput = true });
		p.OutputDataReceived += (s, e) => { lock (s_output) s_output.AppendLine(e.Data); };
		p.BeginOutputReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => p.Kill();
		for (int i = 0; i < 200 && !output.Contains("listening"); i++)
			Thread.Sleep(50);
		return "127.0.0.1:" + port;
	}
}

public class MenuTests : GameTest
{
	// the main menu, connected to the account server (or to the one at a_address)
	static void menu(string a_address = null)
	{
		Options.parseMasterServerIp(a_address ?? AccountServerProcess.address);
		// a connection or an attempt that another test made would keep this one from starting
		NightNodeServerConnection.disconnect();
		NightNodeServerConnection.cancelConnect();
		// the server answers with a Disconnect of its own, which the old connection's reader passes to
		// NightNodeServerConnection.disconnect(): it must arrive before the new connection is made
		Thread.Sleep(300);
		run("scene 1");
		for (int i = 0; i < 100 && !NightNodeServerConnection.getIsConnected(); i++)
			Thread.Sleep(50);
		run("wait 2");
	}

	static void click(string a_text, int a_index = 0) => InGameMenuTests.click(a_text, a_index);

	// clicks a button (or presses Return) that asks the server, runs frames until the answer is in
	static void ask(string a_button)
	{
		if (a_button == "Return")
			run("press Return", "wait 1");
		else
			click(a_button);
		for (int i = 0; i < 200 && UnityEngine.Object.FindObjectOfType<MainMenu>().WaitingForServer; i++)
		{
			Thread.Sleep(10);
			run("wait 1");
		}
		run("wait 1");
	}

	// clicks the field of the (a_index-th) label with that text, types into it
	static void fill(string a_label, string a_text, int a_index = 0)
	{
		click(a_label, a_index);
		run("type " + a_text, "wait 1");
	}

	// clicks the popup's text field (its top edge: the buttons overlap its bottom), types into it
	static void fillPopup(string a_text)
	{
		Match m = Regex.Match(screen(), "TextField \"[^\"]*\" \\((\\d+),(\\d+),");
		run("click " + (int.Parse(m.Groups[1].Value) + 10) + " " + (int.Parse(m.Groups[2].Value) + 2), "wait 1", "type " + a_text, "wait 1");
	}

	static void register(string a_name, string a_email, string a_password, string a_confirm)
	{
		fill("Username", a_name);
		fill("E-Mail", a_email);
		fill("Password", a_password, 1);
		fill("Confirm Password", a_confirm);
		ask("Register Account");
	}

	static void logIn(string a_name, string a_password, string a_submit = "Log In")
	{
		fill("User Name", a_name);
		fill("Password", a_password);
		ask(a_submit);
	}

	// what the server mailed to that address: "verification code" or "new password"
	static string mailed(string a_email, string a_what)
	{
		Match mail = null;
		for (int i = 0; i < 100 && !(mail = Regex.Match(AccountServerProcess.output, "mail to " + Regex.Escape(a_email) + ": " + a_what + " for .*: (\\S+)")).Success; i++)
			Thread.Sleep(20);
		return mail.Groups[1].Value;
	}

	[Fact]
	public void playWithoutSteam()
	{
		// no account server answers: only the form that plays without one shows
		NightNodeServerConnection.disconnect();
		NightNodeServerConnection.cancelConnect();
		run("scene 1", "wait 2");
		Assert.DoesNotContain("Box \"Login\"", screen());
		fill("Player Name", "Ace");
		run("press Return", "wait 2");
		Assert.Contains("Label \"Logged in as: Ace*\"", screen());
		Assert.Matches("Button \"Create Game\" \\([0-9,]+\\)\n", screen());
	}

	[Fact]
	public void logInVerifiesAndResetsThePassword()
	{
		menu();
		register("viper", "viper@example.com", "first", "first");
		click("OK");

		// forgot the password: the server mails a new one, which asks for the verification code, then for a new password
		click("Forgot Password?");
		Assert.Contains("Your accounts E-Mail Address", screen());
		fillPopup("viper@example");
		click("Submit");
		Assert.Contains("Label \"Invalid E-Mail\"", screen());
		fillPopup(".com");
		ask("Submit");
		Assert.Contains("Password successfully reset!", screen());
		click("OK");

		logIn("viper", mailed("viper@example.com", "new password"));
		Assert.Contains("Enter the verification code", screen());
		fillPopup(mailed("viper@example.com", "verification code"));
		ask("Submit");
		Assert.Contains("Your password was reset", screen());
		fill("Password", "second", 2); // PasswordResetForm's, after Login's and Register's
		fill("Confirm Password", "second", 1);
		ask("Submit");
		Assert.Contains("Label \"Logged in as: viper\"", screen());
		Assert.Matches("Button \"Create Game\" \\([0-9,]+\\)\n", screen());
	}

	[Fact]
	public void wrongAnswersShowTheirMessage()
	{
		menu();
		Assert.DoesNotContain("Play without Steam", screen());
		(string[] fields, string message)[] logins =
		{
			(new[] { "nobody", "x" }, "Unknown user name!"),
			(new[] { "nobody", "" }, "No password specified!"),
			(new[] { "", "" }, "No username specified!"),
		};
		foreach (var login in logins)
		{
			logIn(login.fields[0], login.fields[1]);
			Assert.Contains("Label \"" + login.message + "\"", screen());
			click("OK");
			Assert.DoesNotContain(login.message, screen());
			run("scene 1", "wait 2");
		}
		register("taken", "taken@example.com", "pw", "pw");
		click("OK");
		logIn("taken", "wrong", "Return");
		Assert.Contains("Label \"Wrong password!\"", screen());
		click("OK");
		Assert.Matches("Button \"Log In\" \\([0-9,]+\\)\n", screen());
		Assert.DoesNotContain("Logged in as", screen());

		// a reset for an address that no account uses (capitals, a plus, a long top-level domain): the server's refusal,
		// then the menu again
		click("Forgot Password?");
		fillPopup("No.Body+reset@example.museum");
		ask("Submit");
		Assert.Contains("Label \"No account uses the E-Mail No.Body+reset@example.museum!\"", screen());
		click("OK");
		Assert.Matches("Button \"Log In\" \\([0-9,]+\\)\n", screen());
		run("scene 1", "wait 2");
		(string[] fields, string message)[] registrations =
		{
			(new[] { "taken", "other@example.com", "pw", "pw" }, "The user name taken is already taken!"),
			(new[] { "fresh", "taken@example", "pw", "pw" }, "Invalid email!"),
			(new[] { "fresh", "fresh@example.com", "pw", "wp" }, "Passwords does not match!"),
		};
		foreach (var r in registrations)
		{
			register(r.fields[0], r.fields[1], r.fields[2], r.fields[3]);
			Assert.Contains("Label \"" + r.message + "\"", screen());
			run("scene 1", "wait 2");
		}
	}

	[Fact]
	public void aPacketOfAnUnknownTypeIsSkipped()
	{
		// a server that answers the login with a packet of a type that the game does not know, then with the answer
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		TcpClient client = null;
		new Thread(() =>
		{
			client = listener.AcceptTcpClient();
			BinaryReader request = new BinaryReader(client.GetStream());
			request.ReadInt32(); // User
			request.ReadInt32(); // LoginRequest
			request.ReadString();
			request.ReadString();
			request.ReadChar();
			BinaryWriter answer = new BinaryWriter(client.GetStream());
			answer.Write(3);
			answer.Write("news");
			answer.Write('\0');
			answer.Write((int)ServerPacketTypes.User);
			answer.Write((int)UserPackets.LoginResponse);
			answer.Write(false);
			answer.Write("Unknown user name!");
			answer.Write(0);
			answer.Write('\0');
		}) { IsBackground = true }.Start();
		try
		{
			menu("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			logIn("nobody", "x");
			Assert.Contains("Label \"Unknown user name!\"", screen());
		}
		finally
		{
			client?.Close();
			listener.Stop();
		}
	}

	[Fact]
	public void aServerAddressWithoutAPortNumberIsNotReached()
	{
		string output = runProgram("MasterServerIp = 127.0.0.1:abc\n", "wait 1", "press Space", "wait 3", "screen", "quit");
		Assert.Contains("Could not connect to the account server 127.0.0.1", output);
		Assert.Contains("Box \"Play without Steam\"", output);
	}

	[Fact]
	public void registerAnswersWithTheServersMessage()
	{
		menu();
		register("rookie", "Rookie@example.com", "pw", "pw");
		Assert.Contains("Label \"Account rookie created! A verification code was mailed to rookie@example.com.\"", screen());
		click("OK");
		Assert.DoesNotContain("created!", screen());
		Assert.Contains("Box \"Register new profile\"", screen());
		run("scene 1", "wait 2");
		register("ace", "Ace+OG@Example.Museum", "pw", "pw");
		Assert.Contains("Label \"Account ace created! A verification code was mailed to ace+og@Example.Museum.\"", screen());
	}

	[Fact]
	public void steamLogsThePlayerIn()
	{
		Environment.SetEnvironmentVariable("STEAM_USER", "Alice");
		try
		{
			menu();
			Assert.True(SteamManager.IsInitialized);
			Assert.Contains("Label \"Logged in as: Alice\"", screen());

			// the Steam name is the player's in a hosted match
			click("Deathmatch");
			click(DeathmatchLevel.NAME);
			click("Start Server");
			run("wait 30", "player Bob", "wait 30");
			Main.getInstance().getCurrentGameMode().spawnLocalPlayer();
			run("wait 260");
			ServerData.getInstance().getPlayer("Bob").receiveDamage(999, Main.getInstance().getLocalPlayer(), "Pulse Rifle");
			run("wait 2");
			Assert.Contains("Label \"Alice killed Bob\"", screen());
		}
		finally
		{
			Environment.SetEnvironmentVariable("STEAM_USER", null);
			SteamManager.Instance.OnApplicationQuit();
		}
	}
}
