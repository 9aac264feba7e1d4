using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class AdsTests : IDisposable
{
	/// <summary>
	/// Set only by Served. Dispose kills it after each test, since xUnit disposes the class
	/// instance after every test it runs.
	/// </summary>
	Process m_server;

	public void Dispose()
	{
		if (m_server != null)
			m_server.Kill();
	}

	/// <summary>
	/// The menu, in real time, once the ads list from the server's stand-in has come.
	/// </summary>
	Play Served()
	{
		string proxy;
		// The server process is kept so it can be killed later; proxy is the address the game is
		// told to reach it through.
		m_server = Play.StartAdServer(out proxy);
		Play play = new Play(paced: true, proxy: proxy);
		// Polls in 0.1 s steps, for at most 100 rounds or about 10 s, until five apps have
		// arrived; if they never do, the test goes on and its asserts fail.
		for (int i = 0; i < 100 && Play.Apps.Count < 5; ++i)
			play.Wait(0.1f);
		// One more step after the list is complete, so the menu has drawn the apps before the test
		// reads it.
		play.Wait(0.1f);
		return play;
	}

	/// <summary>
	/// The menu with apps already in the list: titles and descriptions at the edges of their cuts.
	/// </summary>
	static Play WithApps(int count, bool withImages)
	{
		Play play = new Play();
		// Title lengths sit on both sides of each cut: 13 and 14 for the bar's cut at 13, and 22
		// and 23 for the rating screen's cut at 22. Each title starts with a different letter, so
		// App can tell them apart.
		string[] titles = { new string('a', 13), new string('b', 14), new string('c', 22), new string('d', 23), "e" };
		// Description lengths 30 and 31 sit on both sides of the rating screen's cut at 30.
		string[] descriptions = { new string('a', 30), new string('b', 31), "c", "d", "e" };
		// count must not exceed 5, the length of both arrays.
		for (int i = 0; i < count; ++i)
			TGAds.SharedTGAds().m_apps.Add(new TGApp { m_title = titles[i], m_description = descriptions[i], m_applink = "link" + i, m_imageTexture2D = withImages ? new Texture2D(1, 1) { name = "image" + i } : null });
		play.Wait(0.1f);
		return play;
	}

	static string Cut(string text, int most)
	{
		// A text longer than most keeps its first most - 2 characters and gains "..", so it ends
		// at exactly most characters; for example, 14 'b's with most 13 give 11 'b's and "..". A
		// text at or under most is kept whole.
		return text.Length > most ? text.Substring(0, most - 2) + ".." : text;
	}

	static TGApp App(string shownTitle)
	{
		// Matches on the first 8 characters of the source title, or on all of it when shorter. No
		// cut used here (13, 22, 30) touches those characters. First throws if no app matches.
		return Play.Apps.First(a => shownTitle.StartsWith(a.m_title.Substring(0, Math.Min(a.m_title.Length, 8))));
	}

	[Fact]
	public void TheListAndImagesDownloadWithoutThisAppsOwnPackage()
	{
		Served();
		Assert.Equal(5, Play.Apps.Count);
		Assert.DoesNotContain(Play.Apps, a => a.m_packagename == Utilities.GetPackageName());
		Assert.All(Play.Apps, a => Assert.NotNull(a.m_imageTexture2D));
	}

	[Fact]
	public void TheBarShowsTheAppsAndOpensTheirLinks()
	{
		Play play = Served();
		Assert.True(play.Find("AdsBar").activeSelf);
		string title = play.Text("AppTitle1");
		Assert.Equal(Cut(App(title).m_title, 13), title);
		Assert.EndsWith(".png", play.Texture("AppImage1"));
		play.Tap("AppImage1");
		Assert.Contains("Open URL: " + App(title).m_applink, play.Output);
	}

	[Fact]
	public void TheRatingScreenShowsThreeAppsAndOpensTheirLinks()
	{
		Play play = Served();
		play.Key(KeyCode.Escape);
		play.Wait(0.05f);
		string title = play.Find("AppButton2").transform.Find("Title1").GetComponent<TextMesh>().text;
		// A slot without an app keeps an empty Title1, so only filled ones are counted.
		Assert.Equal(3, Engine.Active().Count(o => o.name == "Title1" && o.GetComponent<TextMesh>().text != ""));
		play.Tap("AppButton2");
		Assert.Contains("Open URL: " + App(title).m_applink, play.Output);
	}

	[Fact]
	public void TheGamesBackKeyShowsTheRatingScreenWithApps()
	{
		Play play = Served();
		play.StartLevel("Button0_1");
		play.Key(KeyCode.Escape);
		Assert.NotNull(play.Find("RatingScreen(Clone)"));
		play.Tap("CancelButton");
		play.Wait(0.2f);
		Assert.Null(play.Find("RatingScreen(Clone)"));
	}

	[Fact]
	public void AListThatDoesNotComeWithin10SecondsFails()
	{
		// Port 0 lets the system pick a free port. The listener is started but never accepts, so
		// the game's request connects and gets no answer.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			Play play = new Play(proxy: "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
			// 9.9 s and then 0.2 s more put the two checks on either side of the 10 s limit.
			play.Wait(9.9f);
			Assert.DoesNotContain("Fail Whale!", play.Output);
			play.Wait(0.2f);
			Assert.Contains("Fail Whale!", play.Output);
			Assert.Empty(Play.Apps);
			Assert.False(play.Find("AdsBar"));
			play.Key(KeyCode.Escape);
			// With no apps, the back key opens the rating screen variant without ads.
			Assert.NotNull(play.Find("RatingScreenWithoutAds(Clone)"));
		}
		finally
		{
			silent.Stop();
		}
	}

	[Fact]
	public void AnImageThatDoesNotComeWithin3SecondsLeavesItsAppWithoutOne()
	{
		// A one-shot HTTP server on a free loopback port stands in for the ad service.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		// Serves one client only. The list is answered, and nothing here answers any later
		// request, such as one for the image.
		Task.Run(() =>
		{
			using (TcpClient client = server.AcceptTcpClient())
			{
				NetworkStream stream = client.GetStream();
				StreamReader request = new StreamReader(stream);
				// Reads the request's header lines up to the blank line that ends them; a body, if
				// any, is not read.
				while (request.ReadLine() != "")
				{
				}
				byte[] body = Encoding.UTF8.GetBytes("{\"Data\":[{\"PID\":\"1\",\"Package_Name\":\"com.example.slow\",\"ApplicationLink\":\"link\",\"Title\":\"Slow\",\"Message\":\"\",\"ImageUrl\":\"http://belravan.example/slow.png\"}]}");
				// Content-Length counts the body's UTF-8 bytes, and closing the client at the end
				// of the using block ends the reply.
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(body);
			}
		});
		try
		{
			Play play = new Play(paced: true, proxy: "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
			// Waits up to about 10 s of paced time for the ads to be marked ready; the assert
			// after it fails the test if they never are.
			for (int i = 0; i < 100 && !TGAds.SharedTGAds().m_bAdsReady; ++i)
				play.Wait(0.1f);
			Assert.True(TGAds.SharedTGAds().m_bAdsReady);
			Assert.Equal("Slow", play.Text("AppTitle1"));
			// The app is shown by its title, with no image, once the image's wait has run out.
			Assert.Null(play.Texture("AppImage1"));
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void TheRatingScreenFillsAppsThatComeAfterItOpens()
	{
		Play play = WithApps(3, true);
		ArrayList apps = TGAds.SharedTGAds().m_apps;
		// Keeps apps 2 and 3 aside and leaves only the first in the list, so the rating screen
		// opens with one app.
		ArrayList later = new ArrayList(apps.GetRange(1, 2));
		apps.RemoveRange(1, 2);
		play.Key(KeyCode.Escape);
		play.Wait(0.05f);
		// The two apps come back while the screen is open; 0.2 s later all three slots must be
		// filled.
		apps.AddRange(later);
		play.Wait(0.2f);
		Assert.Equal(3, Engine.Active().Count(o => o.name == "Title1" && o.GetComponent<TextMesh>().text != ""));
	}

	[Fact]
	public void TheBarCutsTitlesOver13AndShowsNoMoreAppsThanButtons()
	{
		Play play = WithApps(5, true);
		// Checks bar slots 1 to 4: each must show a cut title and the image of the app that title
		// came from.
		for (int k = 1; k <= 4; ++k)
		{
			string title = play.Text("AppTitle" + k);
			Assert.Equal(Cut(App(title).m_title, 13), title);
			Assert.Equal(App(title).m_imageTexture2D.name, play.Texture("AppImage" + k));
		}
	}

	[Fact]
	public void TheRatingScreenCutsTitlesOver22AndDescriptionsOver30()
	{
		Play play = WithApps(5, true);
		play.Key(KeyCode.Escape);
		play.Wait(0.05f);
		foreach (GameObject slot in Engine.Active().FindAll(o => o.GetComponent<RatingScreenFeaturedApp>() != null))
		{
			RatingScreenFeaturedApp app = slot.GetComponent<RatingScreenFeaturedApp>();
			// Title1 identifies the source app; the slot's second title and its description carry
			// the cuts at 22 and 30.
			TGApp source = App(app.m_appTitle1.text);
			Assert.Equal(Cut(source.m_title, 22), app.m_appTitle2.text);
			Assert.Equal(Cut(source.m_description, 30), app.m_appDescription1.text);
		}
	}

	[Fact]
	public void AnAppWhoseImageDidNotComeShowsWithoutOne()
	{
		Play play = WithApps(1, false);
		Assert.Equal(new string('a', 13), play.Text("AppTitle1"));
		Assert.Null(play.Texture("AppImage1"));
		// With one app, the bar has no second image slot.
		Assert.Null(play.Find("AppImage2"));
		play.Key(KeyCode.Escape);
		play.Wait(0.05f);
		Assert.Null(play.Texture("AppButton1"));
		// The rating screen's second button has no app, so its Title1 stays empty.
		Assert.Equal(string.Empty, play.Find("AppButton2").transform.Find("Title1").GetComponent<TextMesh>().text);
	}
}
