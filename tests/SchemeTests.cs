/*
 * End-to-end tests of the steps before the form: accepting the terms, then the scheme-choice page
 * with its cascading lookups from district to scheme, category, BHK type and floor, each with
 * image paths. They also cover the refusal of a floor without a token amount and of visitors who
 * are not signed in, and the static pages.
 */
using Xunit;

namespace ValraVik.Tests;

public class SchemeTests
{
    [Fact]
    public async Task TermsPostBackLeadsToSchemeChoice()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        await site.SignIn(mobile, password);
        Assert.Contains("Terms and conditions", site.Body);
        // Accepting the terms posts back to the same page, which then links on to the scheme
        // choice.
        await site.Submit("Accept", "on");
        Assert.Equal("/Home/TermsCondition", site.Location);
        Assert.Contains("href=\"/Home/Home\"", site.Body);
    }

    [Fact]
    public async Task SchemeChoiceFillsEachListAndGoesToTheForm()
    {
        var site = new Site();
        var (mobile, password) = await site.SignUp();
        await site.SignIn(mobile, password);
        await site.Get("Home/Home");
        Assert.Contains("<option value=\"1\">Moradabad</option>", site.Body);
        Assert.Contains("<option value=\"2\">Budaun</option>", site.Body);
        // Each lookup answers JSON items whose Text and Value fill the next drop-down.
        Assert.Contains("\"Text\":\"Moradabad Enclave\",\"Value\":\"5\"", await site.Get("Home/GetDistrict?DistrictId=1"));
        Assert.Contains("\"Text\":\"LIG\",\"Value\":\"2\"", await site.Get("Home/GetCategory?SchemeId=4"));
        Assert.Contains("/Content/blank.png", await site.Get("Home/GetSchemePath?SchemeId=4"));
        Assert.Contains("\"Text\":\"2 BHK\",\"Value\":\"2\"", await site.Get("Home/GetBHkList?EnclaveId=1"));
        Assert.Contains("/Content/blank.png", await site.Get("Home/GetSchemeCategoryPath?Categoryid=1"));
        Assert.Contains("\"Text\":\"First\",\"Value\":\"2\"", await site.Get("Home/GetFloorList?BhkTypeID=1"));
        await site.Get("Home/Home");
        // A complete choice opens the application form showing the floor's token amount.
        await site.Submit("DistrictId", "1", "SchemeId", "4", "SchemeCategoryId", "1", "BHK", "1", "Floor", "2");
        Assert.Equal("/ApplicantRegister/ApplicantRegister", site.Location);
        Assert.Contains("Token amount: 5000", site.Body);
    }

    [Fact]
    public async Task SchemeChoiceRefusesFloorWithoutTokenAmountAndVisitorsNotSignedIn()
    {
        var site = new Site();
        // Floor 3 has no token amount, so GetTokenAmt returns no row. The choice page comes back
        // with a message and its district list filled again.
        await site.ChooseScheme(floor: "3");
        Assert.Equal("/Home/Home", site.Location);
        Assert.Contains("Token Amount Not available", site.Body);
        Assert.Contains("<option value=\"2\">Budaun</option>", site.Body);

        var visitor = new Site();
        await visitor.Get("Home/Home");
        // A visitor without a session is sent to "/".
        Assert.Equal("/", visitor.Location);
    }

    [Fact]
    public async Task StaticPagesOpen()
    {
        var site = new Site();
        await site.Get("Privacypolicy/Privacypolicy");
        Assert.Contains("<h2>Privacy policy</h2>", site.Body);
        // The static pages open without signing in and link to each other.
        await site.Get("PaymentReciept/PaymentReciept");
        Assert.Contains("<h2>Payment receipt</h2>", site.Body);
        Assert.Contains("href=\"/Privacypolicy/Privacypolicy\"", site.Body);
    }
}
