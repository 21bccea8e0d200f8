using System.IO;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Xunit;

namespace Twaddle.Tests.Program
{
	[Collection("Program")]
	public class StartupTests
	{
		private ProgramFixture fProgram;

		public StartupTests(ProgramFixture program)
		{
			fProgram = program;
		}

		[Fact]
		public void FreshStartMakesTheDatabaseAndAsksForAnAccount()
		{
			Assert.True(File.Exists(fProgram.DatabaseFile));
			Assert.True(fProgram.FirstRun);
			Assert.Equal(0L, fProgram.StoredStatuses);
		}

		[Fact]
		public void SigningInVerifiesTheUser()
		{
			Assert.Equal(ProgramFixture.kUser, CurrentUserInfo.ScreenName);
			Assert.Equal(15001, CurrentUserInfo.Id);
		}
	}
}
