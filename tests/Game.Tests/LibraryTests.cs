using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalveDor;
using TorroRo;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	public class LibraryTests
	{
		public LibraryTests()
		{
			Libraries.Init();
		}

		internal static T RoundTrip<T>(T desc) where T : CmdDesc
		{
			var stream = new MemoryStream();
			desc.WriteTo(new BinaryWriter(stream));
			stream.Position = 0;
			var read = (T)Activator.CreateInstance(desc.GetType());
			read.ReadFrom(new BinaryReader(stream));
			return read;
		}

		[Fact]
		public void EncryptedFieldsRoundTripAndAChangedSignatureFails()
		{
			var register = RoundTrip(new CmdRegisterAccountAnswerDesc { UserName = "rex", Password = "s3cret" });
			Assert.Equal(("rex", "s3cret"), (register.UserName, register.Password));

			string token = new string('t', 1000);
			var bind = RoundTrip(new CmdBindFacebookDesc { FacebookId = "42", FacebookToken = token, ForceSet = true });
			Assert.Equal((token, true), (bind.FacebookToken, bind.ForceSet));

			Assert.True(RoundTrip(new CmdGetSettingsDesc { ServerType = ServerType.Host, Port = 9 }).Verified);

			byte[] data = System.Text.Encoding.UTF8.GetBytes(ELNEROCrypter.HostConnectSecret);
			byte[] signature = ELNEROCrypter.SignServerSettings(ELNEROCrypter.HostConnectSecret);
			signature[5] ^= 1;
			Assert.False(ELNEROCrypter.VerifyServerSettings(data, signature));
		}

		[Fact]
		public void MainThreadRunsQueuedCallsInOrderPastAThrowingOne()
		{
			var mainThread = new Libraries.TestMainThread();
			MainThread.Instance = mainThread;
			var calls = new List<int>();
			var other = new Thread(() =>
			{
				MainThread.Call(() => calls.Add(1));
				MainThread.Call(() => { throw new InvalidOperationException("boom"); });
				MainThread.Call(() => calls.Add(2));
			});
			other.Start();
			other.Join();
			Assert.Empty(calls);

			Assert.Throws<InvalidOperationException>(() => mainThread.Tick());
			mainThread.Tick();
			Assert.Equal(new[] { 1, 2 }, calls);

			MainThread.Call(() => calls.Add(3));
			Assert.Equal(3, calls.Last());
		}

		[Fact]
		public void NetTickerTicks()
		{
			int ticks = 0;
			Action onTick = () => Interlocked.Increment(ref ticks);
			Ticker.EventTick += onTick;
			Libraries.WaitFor(() => ticks > 3);
			Ticker.EventTick -= onTick;
		}

		class FileCrashReporter : NetCrashReporter
		{
			public FileCrashReporter() : base(WelmeTix.Logger.Instance)
			{
			}

			public void Write(string folder)
			{
				WriteLogToFile("_crash_report_", folder);
			}
		}

		[Fact]
		public void CrashReporterWritesBufferedWarningsAndErrors()
		{
			var reporter = new FileCrashReporter();
			CrashReporter.Instance = reporter;
			WelmeTix.Logger.LogWarning("low bones");
			WelmeTix.Logger.LogError("dog lost");
			CrashReporter.Instance = null;
			WelmeTix.Logger.LogError("after");

			string folder = Path.Combine(Path.GetTempPath(), "crash-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(folder);
			reporter.Write(folder);
			string text = File.ReadAllText(Directory.GetFiles(folder).Single());
			Assert.Contains("Warning at", text);
			Assert.Contains("low bones", text);
			Assert.Contains("Error at", text);
			Assert.Contains("dog lost", text);
			Assert.DoesNotContain("after", text);
		}

		[Fact]
		public void PoolsAndBufferCacheHandOutAndTakeBack()
		{
			int made = 0, destroyed = 0;
			var pool = new ObjectPool<object>(2, 2, () => { ++made; return new object(); }, o => ++destroyed);
			object a = pool.GetInstance(), b = pool.GetInstance(), c = pool.GetInstance();
			Assert.Equal(3, made);
			pool.ReturnInstance(a);
			pool.ReturnInstance(b);
			pool.ReturnInstance(c);
			Assert.Same(b, pool.GetInstance());
			pool.DeInit();
			Assert.Equal(1, destroyed);

			var cacher = new NetworkBufferCacher(2, 16);
			byte[] first = cacher.GetBuffer(), second = cacher.GetBuffer();
			Assert.Throws<AssertException>(() => cacher.GetBuffer());
			cacher.ReturnBuffer(first);
			Assert.Same(first, cacher.GetBuffer());
			Assert.Throws<AssertException>(() => cacher.ReturnBuffer(new byte[16]));
		}

		[Fact]
		public void RandomRangesStringsClockAndPower()
		{
			for (int i = 0; i < 200; ++i)
			{
				Assert.InRange(RandomUtils.GetRange(5, 2), 2, 5);
				Assert.InRange(RandomUtils.GetRangeEx(0, 3), 0, 2);
				Assert.InRange(RandomUtils.GetRange(10L, 13L), 10L, 12L);
			}
			Assert.Equal(7, RandomUtils.GetRange(7, 7));
			string text = RandomUtils.GetRandomString(3, 6);
			Assert.InRange(text.Length, 3, 6);
			Assert.True(text.All(char.IsLetterOrDigit));

			DateTime before = DateTimeEx.UtcNow;
			Thread.Sleep(20);
			Assert.True(DateTimeEx.UtcNow > before);
			Assert.InRange((DateTimeEx.UtcNow - DateTime.UtcNow).Duration().TotalSeconds, 0, 5);

			Assert.Equal(81, Mathi.Pow(3, 4));
			Assert.Equal(1, Mathi.Pow(3, 0));
		}
	}
}
