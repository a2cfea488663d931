/*
 * End-to-end tests drive the site through Site sessions: choosing a scheme, filling and saving the
 * application, previewing it, uploading the signed form and reaching payment. They check rendered
 * pages, JSON lookup answers, the files stored under the names GetDataForBookingDoc builds, and
 * the redirect target of each step.
 */
using System.Net;
using Xunit;

namespace ValraVik.Tests;

public class ApplicationTests
{
    [Fact]
    public async Task ApplicationFormLooksUpAndSavesTheApplicant()
    {
        var site = new Site();
        var mobile = await site.ChooseScheme();
        Assert.Contains("Applicant type: Individual", site.Body);
        Assert.Contains("value=\"" + mobile + "\"", site.Body);
        // The reservation drop-down is rendered from its lookup as plain options.
        Assert.Contains("<option value=\"4\">Other Backward Class</option>", site.Body);
        Assert.Contains("\"Text\":\"Bijnor\"", await site.Post("ApplicantRegister/GetDistrict?StateId=1"));
        Assert.Contains("State Bank of India", await site.Post("ApplicantRegister/SearchIfsc?IfscCode=SBIN0000691"));
        Assert.Contains("Moradabad H.O", await site.Post("ApplicantRegister/SearchPinCode?PinCode=244001"));
        // The amount arrives as JSON serialised inside a JSON string, which is why its quotes are
        // escaped.
        Assert.Contains("\\\"RegAmount\\\":500", await site.Post("ApplicantRegister/GetResevationAmountDetail?ReservationId=2"));

        var id = await new Site().Apply();
        Assert.NotEqual("", id);
        // Stored uploads use the prefixes GetDataForBookingDoc expects: _Ph for the photo, _P for
        // the PAN card and _R for the reservation certificate, each followed by the uploaded file
        // name.
        foreach (var file in new[] { "_Phphoto.png", "_Ppan.png", "_Rcaste.pdf" })
        {
            await site.Get("FileUpload/" + id + file);
            Assert.Equal(HttpStatusCode.OK, site.Status);
        }
        await site.Post("ApplicantRegister/SaveStep1");
        Assert.Contains("The first step of the application is saved.", site.Body);
        await site.Get("ApplicantRegister/GoToView");
        Assert.Contains("href=\"/PriviewDetail/PriviewDetail\"", site.Body);
    }

    [Fact]
    public async Task LookupsAnswerNotFoundOtherTypeAndNoneAndNonPdfSignedFormIsTurnedBack()
    {
        var site = new Site();
        await site.Post("ApplicantRegister/SearchIfsc?IfscCode=XXXX0000000");
        // An unknown IFSC answers with a server error, while an unknown PIN code (next line)
        // answers normally with a "No records found" body.
        Assert.Equal(HttpStatusCode.InternalServerError, site.Status);
        Assert.Contains("No records found", await site.Post("ApplicantRegister/SearchPinCode?PinCode=999999"));

        var applicant = new Site();
        var id = await applicant.Apply();
        // Reads the applicant's number from the preview page as the ten characters after the
        // mobile number header cell.
        var mobile = applicant.Body.Split("Mobile number</th><td>")[1][..10];
        // A JPG signed form is sent back to the preview with a message, and nothing is stored
        // under RegFileSign.
        await applicant.Submit("RegistrationDoc", "@signed.jpg");
        Assert.Equal("/PriviewDetail/PriviewDetail", applicant.Location);
        Assert.Contains("Please upload the signed form as a PDF file", applicant.Body);
        await applicant.Get("RegFileSign/" + id + "_Resigned.jpg");
        Assert.Equal(HttpStatusCode.NotFound, applicant.Status);
        // For the applicant's own number, the lookup answers with the application's data,
        // including its address.
        Assert.Contains("Civil Lines", await applicant.Post("ApplicantRegister/GetAlloteeDetail?MobileNo=" + mobile));
        await site.ChooseScheme(applicantType: "Joint");
        // After another session chooses a Joint scheme, the lookup answers "3" both for this
        // number and for a number with no application. The applicant's own session signed in as
        // Joint answers "2".
        Assert.Equal("\"3\"", await site.Post("ApplicantRegister/GetAlloteeDetail?MobileNo=" + mobile));
        Assert.Equal("\"3\"", await site.Post("ApplicantRegister/GetAlloteeDetail?MobileNo=" + Site.NewMobile()));
        await applicant.SignIn(mobile, Site.SentPassword(mobile), "Joint");
        Assert.Equal("\"2\"", await applicant.Post("ApplicantRegister/GetAlloteeDetail?MobileNo=" + mobile));
    }

    [Fact]
    public async Task ApplicationFormTurnsBackMissingPhotoAndOtherFileTypes()
    {
        var site = new Site();
        var mobile = await site.ChooseScheme();
        // Leaving out the photo, and uploading a .docx PAN card, both give the photo message.
        // Neither attempt saves anything, as the "3" answer afterwards shows.
        await site.Submit("ApplicantName", "Asha Verma", "MobileNo", mobile, "PanCardPath", "@pan.png");
        Assert.Contains("Please upload the photo (JPG or PNG)", site.Body);
        await site.Submit("ApplicantName", "Asha Verma", "MobileNo", mobile, "PhotoPath", "@photo.png", "PanCardPath", "@pan.docx");
        Assert.Contains("Please upload the photo (JPG or PNG)", site.Body);
        Assert.Equal("\"3\"", await site.Post("ApplicantRegister/GetAlloteeDetail?MobileNo=" + mobile));
    }

    [Fact]
    public async Task PreviewStoresTheSignedFormAndGoesToPayment()
    {
        var site = new Site();
        var id = await site.Apply();
        Assert.Equal("/PriviewDetail/PriviewDetail", site.Location);
        Assert.Contains("Scheme</th><td>Moradabad Awas Yojana", site.Body);
        Assert.Contains("Nominee's relation</th><td>Father", site.Body);
        // A PDF is accepted and stored as id + "_Re" + file name, the SignedForm path that
        // GetDataForBookingDoc builds.
        await site.Submit("RegistrationDoc", "@signed.pdf");
        Assert.Equal("/PaymentPage/Payment", site.Location);
        await site.Get("RegFileSign/" + id + "_Resigned.pdf");
        Assert.Equal(HttpStatusCode.OK, site.Status);
    }

    [Fact]
    public async Task PaymentShowsTotalAndGatewayAnswersUnpaid()
    {
        var site = new Site();
        var id = await site.Apply();
        await site.Get("PaymentPage/PaymentPage");
        Assert.Equal("/PaymentPage/Payment", site.Location);
        Assert.Contains("<td id=\"total\">1590</td>", site.Body);
        Assert.Contains("<td id=\"bookingamount\">1000</td>", site.Body);
        // The order id is "ORD" + applicant id + "T" followed by a timestamp, as Constants.GetData
        // builds it.
        Assert.Contains("<td id=\"orderid\">ORD" + id + "T", site.Body);
        Assert.Matches("name=\"txnToken\" value=\"[0-9a-f]{32}\"", site.Body);
        // Posting to the gateway with this merchant id leads to the "Payment not made" page.
        await site.Submit("mid", "YOUR_MERCHANT_ID");
        Assert.Contains("Payment not made", site.Body);
    }
}
