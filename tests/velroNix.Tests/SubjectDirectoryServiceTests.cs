/*
 * Checks the subject directory service against two partners that SubjectData inserts. One is a
 * person (row id 1, code 1001, type FO). The other is a company (row id 2, code 1002) whose first
 * type is SD and second type is PO. The tests show that the service reports a subject's code as
 * its Id and the row id as LocalCode. Lookups go by code through GetSubject and by row id through
 * GetLocalSubject.
 */
using System.Linq;
using velroNix;
using Xunit;

public class SubjectData
{
    /// <summary>
    /// xUnit builds this fixture once, before the first test of SubjectDirectoryServiceTests. The
    /// company's rm_partnerex row supplies the court parts that GetSubject joins into the
    /// RegistrationCourt attribute.
    /// </summary>
    public SubjectData()
    {
        Database.Execute(
            "insert into rm_partnertype values (1, 'FO'), (2, 'SD'), (3, 'PO')",
            "insert into rm_country values (1, 'Česká republika')",
            "insert into rm_legalform values (1, 's.r.o.')",
            "insert into rm_partner (idpartner, code, surname, firstname1, born, identificationnumber, idpartnertype, idcountry) values (1, '1001', 'Novák', 'Jan', '1980-03-15', '800315/1234', 1, 1)",
            "insert into rm_partner (idpartner, code, name, identnumber, identificationnumber, idpartnertype, idpartnertype2, idcountry, idlegalform) values (2, '1002', 'Novák Stavby', '12345678', '900101/0001', 2, 3, 1, 1)",
            "insert into rm_partnerex (idpartner, courttype, courtplace, courtenclosure, phone) values (2, 'Krajským', 'Brně', 'C 123', '777123456')");
    }
}

public class SubjectDirectoryServiceTests : IClassFixture<SubjectData>
{
    private readonly SubjectDirectoryService service = new SubjectDirectoryService();

    private static BaseService.SearchMask Mask(string code, string value)
    {
        return new BaseService.SearchMask { Code = code, Value = value };
    }

    [Fact]
    public void SearchSubjectJoinsMasksAndCapsRows()
    {
        SubjectDirectoryService.Subject[] subjects;
        // Masks are combined so that all must match. Name nov* matches both partners, and RC
        // 800315* narrows the result to the person, whose identification number starts that way.
        Assert.Equal(BaseService.StatusCode.OK, service.SearchSubject(new[] { Mask("Name", "nov*"), Mask("RC", "800315*") }, 0, out subjects).Code);
        SubjectDirectoryService.Subject person = Assert.Single(subjects);
        Assert.Equal("Novák", person.Name);
        Assert.Equal(new[] { "1" }, person.LocalCode);
        Assert.Equal("FO", person.SubjectType);

        // A row cap of 0 lets both name matches through, so 0 sets no cap, while a cap of 1 keeps
        // a single row.
        service.SearchSubject(new[] { Mask("Name", "nov*") }, 0, out subjects);
        Assert.Equal(2, subjects.Length);
        service.SearchSubject(new[] { Mask("Name", "nov*") }, 1, out subjects);
        Assert.Single(subjects);

        // BirthDate takes dd.MM.yyyy text and matches the born value that the fixture writes in
        // ISO form for the person.
        service.SearchSubject(new[] { Mask("BirthDate", "15.03.1980") }, 0, out subjects);
        Assert.Equal(1001, Assert.Single(subjects).Id);
    }

    [Fact]
    public void GetSubjectAndGetLocalSubjectFindCompanyUnderItsSecondType()
    {
        SubjectDirectoryService.Subject subject;
        Assert.Equal(BaseService.StatusCode.OK, service.GetSubject(new SubjectDirectoryService.SubjectIdentifier { Value = "1002" }, out subject).Code);
        Assert.Equal("Novák Stavby", subject.Name);
        // The company is reported as PO, taken from idpartnertype2, not as SD from its first type.
        // The court attribute is built from courttype and courtplace around the words soudem v.
        Assert.Equal("PO", subject.SubjectType);
        Assert.Equal("s.r.o.", subject.Attribute.Single(a => a.Code == "LegalForm").Value);
        Assert.Equal("Krajským soudem v Brně", subject.Attribute.Single(a => a.Code == "RegistrationCourt").Value);

        Assert.Equal(BaseService.StatusCode.OK, service.GetLocalSubject("2", out subject).Code);
        Assert.Equal(1002, subject.Id);
    }

    [Fact]
    public void WrongOrMissingInputIsAnswered()
    {
        SubjectDirectoryService.Subject[] subjects;
        // The error codes differ by case. An unsupported mask code is FATAL and an empty LocalCode
        // is ERROR. A LocalCode with no row is only WARNING, while an unknown code through
        // GetSubject is ERROR.
        BaseService.Status status = service.SearchSubject(new[] { Mask("Email", "x") }, 0, out subjects);
        Assert.Equal(BaseService.StatusCode.FATAL, status.Code);
        Assert.Equal("Atribut Email není podporován", status.Message[0].Value);

        SubjectDirectoryService.Subject subject;
        status = service.GetLocalSubject("", out subject);
        Assert.Equal(BaseService.StatusCode.ERROR, status.Code);
        Assert.Equal("Není zadán LocalCode", status.Message[0].Value);

        Assert.Equal(BaseService.StatusCode.WARNING, service.GetLocalSubject("77", out subject).Code);
        Assert.Equal(BaseService.StatusCode.ERROR, service.GetSubject(new SubjectDirectoryService.SubjectIdentifier { Value = "9999" }, out subject).Code);
    }
}
