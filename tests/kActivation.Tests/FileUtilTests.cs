/*
 * Checks that IncFilename gives name.ext in the folder while it is free and name (2).ext once it
 * exists, and that IsValidFilename refuses a name holding a slash.
 */
using System.IO;
using Xunit;

public class FileUtilTests
{
    [Fact]
    public void IncFilenameSkipsAnExistingFile()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Assert.Equal(Path.Combine(dir, "h2h.xml"), FileUtil.IncFilename(dir, "h2h", "xml"));

        File.WriteAllText(Path.Combine(dir, "h2h.xml"), "");
        Assert.Equal(Path.Combine(dir, "h2h (2).xml"), FileUtil.IncFilename(dir, "h2h", "xml"));
    }

    [Fact]
    public void IsValidFilenameRefusesABadCharacter()
    {
        Assert.True(FileUtil.IsValidFilename("h2h.xml"));
        Assert.False(FileUtil.IsValidFilename("dir/h2h.xml"));
    }
}
