/*
 * Each test saves its own file through the Save helper, then reads or deletes it by the id that
 * SaveFile hands out, checking the status code and first message of each call. No test relies on a
 * file saved by another test, and 999999 is used as an id that no saved file is expected to have.
 */
using System.Text;
using velroNix;
using Xunit;

public class FileStoreServiceTests
{
    private readonly FileStoreService service = new FileStoreService();

    /// <summary>
    /// Sets ContentLength to match the content, asserts that SaveFile answers OK and returns the
    /// new id. The empty-file test calls SaveFile directly because it expects the save to be
    /// refused.
    /// </summary>
    private int Save(string filename, byte[] content)
    {
        FileStoreService.File file = new FileStoreService.File
        {
            FileHeader = new FileStoreService.FileHeader { Filename = filename, ContentType = "text/plain", ContentLength = content.Length },
            Content = content
        };
        int fileId;
        Assert.Equal(BaseService.StatusCode.OK, service.SaveFile(file, out fileId).Code);
        return fileId;
    }

    [Fact]
    public void StoredFileComesBackWhole()
    {
        byte[] content = Encoding.UTF8.GetBytes("obsah souboru");
        int fileId = Save(@"C:\dokumenty\smlouva.txt", content);

        FileStoreService.File file;
        // GetFile gives back only the last segment of the saved path (smlouva.txt), while
        // GetFileHeader below keeps the whole path exactly as it was saved.
        Assert.Equal(BaseService.StatusCode.OK, service.GetFile(fileId, out file).Code);
        Assert.Equal("smlouva.txt", file.FileHeader.Filename);
        Assert.Equal(content, file.Content);

        FileStoreService.FileHeader header;
        Assert.Equal(BaseService.StatusCode.OK, service.GetFileHeader(fileId, out header).Code);
        Assert.Equal(@"C:\dokumenty\smlouva.txt", header.Filename);
        Assert.Equal(content.Length, header.ContentLength);

        byte[] stored;
        Assert.Equal(BaseService.StatusCode.OK, service.GetFileContent(fileId, out stored).Code);
        Assert.Equal(content, stored);
    }

    [Fact]
    public void DeletedFileIsNoLongerServedAndUnknownIdIsRefused()
    {
        int fileId = Save("smazat.txt", new byte[] { 1, 2, 3 });

        BaseService.Status status = service.DeleteFile(fileId);
        Assert.Equal(BaseService.StatusCode.OK, status.Code);
        // Deleting an existing file answers OK with a fixed message. The three reads that follow
        // all fail for the same id, and GetFileContent leaves its out value null.
        Assert.Equal("Pouze vrací OK", status.Message[0].Value);

        FileStoreService.File file;
        Assert.Equal("Soubor nenalezen", service.GetFile(fileId, out file).Message[0].Value);
        FileStoreService.FileHeader header;
        Assert.Equal(BaseService.StatusCode.ERROR, service.GetFileHeader(fileId, out header).Code);
        byte[] content;
        service.GetFileContent(fileId, out content);
        Assert.Null(content);

        // An id that was never saved is refused with ERROR and its own message, separate from the
        // message for a file that is not found.
        status = service.DeleteFile(999999);
        Assert.Equal(BaseService.StatusCode.ERROR, status.Code);
        Assert.Equal("Záznam nebyl nalezen", status.Message[0].Value);
    }

    [Fact]
    public void EmptyContentAndUnknownIdAreRefused()
    {
        FileStoreService.File empty = new FileStoreService.File
        {
            FileHeader = new FileStoreService.FileHeader { Filename = "prazdny.txt", ContentType = "text/plain", ContentLength = 0 },
            Content = new byte[0]
        };
        int fileId;
        BaseService.Status status = service.SaveFile(empty, out fileId);
        // Zero-length content is refused as FATAL, a harder code than the ERROR given below for an
        // unknown id.
        Assert.Equal(BaseService.StatusCode.FATAL, status.Code);
        Assert.Equal("Předávaný soubor má nulovou délku", status.Message[0].Value);

        FileStoreService.File file;
        status = service.GetFile(999999, out file);
        Assert.Equal(BaseService.StatusCode.ERROR, status.Code);
        Assert.Equal("Soubor nenalezen", status.Message[0].Value);
    }
}
