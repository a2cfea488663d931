using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ValraVik.Tests;

// A browser-like client of the site that scripts/test.sh starts: keeps cookies, follows redirects,
// posts forms with their anti-forgery token, and reads the SMS outbox of the SMS stand-in.
public class Site
{
    static long lastMobile = DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 10000000 * 100;
    static readonly string Outbox = Environment.GetEnvironmentVariable("SMS_OUTBOX")
        ?? Path.Combine(AppContext.BaseDirectory, "../../../../run/sms-outbox.txt");
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    public HttpStatusCode Status { get; private set; }
    public string Location { get; private set; }
    public string Body { get; private set; }

    public static string NewMobile() => "9" + Interlocked.Increment(ref lastMobile).ToString("D9");

    public static string LastSms(string mobile) => File.ReadLines(Outbox).Last(l => l.StartsWith(mobile + "\t"));

    public static string Otp(string mobile) => Regex.Match(LastSms(mobile), @"(\d{6})  is the One Time Password").Groups[1].Value;

    public static string SentPassword(string mobile) => Regex.Match(LastSms(mobile), @"User Name: \d+ Password:  (\S+)").Groups[1].Value;

    public async Task<string> Get(string path) => await Read(await http.GetAsync(path));

    // Posts fields (name, value, name, value, ...) as multipart form data with the last page's
    // anti-forgery token; a value "@name.ext" is a file of that name.
    public async Task<string> Post(string path, params string[] fields)
    {
        var form = new MultipartFormDataContent();
        var token = Regex.Match(Body ?? "", "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"");
        if (token.Success) form.Add(new StringContent(token.Groups[1].Value), "__RequestVerificationToken");
        for (int i = 0; i < fields.Length; i += 2)
        {
            if (fields[i + 1].StartsWith('@')) form.Add(new ByteArrayContent(Encoding.ASCII.GetBytes("%PDF-1.4 " + fields[i])), fields[i], fields[i + 1][1..]);
            else form.Add(new StringContent(fields[i + 1]), fields[i]);
        }
        return await Read(await http.PostAsync(path, form));
    }

    // Submits the first form of the last page.
    public Task<string> Submit(params string[] fields) => Post(Regex.Match(Body, "<form[^>]* action=\"([^\"]+)\"").Groups[1].Value, fields);

    async Task<string> Read(HttpResponseMessage response)
    {
        Status = response.StatusCode;
        Location = response.RequestMessage.RequestUri.AbsolutePath;
        return Body = WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
    }

    // Signs up a new applicant; returns the mobile number and the password sent by SMS.
    public async Task<(string Mobile, string Password)> SignUp()
    {
        var mobile = NewMobile();
        await Get("Login/Login");
        await Submit("UserName", "Asha Verma", "MobileNo", mobile);
        await Submit("OTPNo", Otp(mobile));
        return (mobile, SentPassword(mobile));
    }

    public async Task SignIn(string user, string password, string applicantType = "Individual")
    {
        await Get("Login/LoginDetail");
        await Submit("UserName", user, "Password", password, "ApplicantType", applicantType);
    }

    // A new applicant signs in and chooses a floor; returns the mobile number.
    public async Task<string> ChooseScheme(string district = "1", string scheme = "4", string category = "1", string bhk = "1", string floor = "1", string applicantType = "Individual")
    {
        var (mobile, password) = await SignUp();
        await SignIn(mobile, password, applicantType);
        await Get("Home/Home");
        await Submit("DistrictId", district, "SchemeId", scheme, "SchemeCategoryId", category, "BHK", bhk, "Floor", floor);
        return mobile;
    }

    // ... and sends the application form with a photo, a PAN card and a reservation certificate; returns the ApplicantId.
    public async Task<string> Apply(string district = "1", string scheme = "4", string category = "1", string bhk = "1", string floor = "1")
    {
        var mobile = await ChooseScheme(district, scheme, category, bhk, floor);
        await Submit("ApplicantName", "Asha Verma", "MobileNo", mobile, "FatherName", "Ram Verma", "Gender", "Female", "MaritalStatus", "Married",
            "DateOfBirth", "1990-04-01", "PanNo", "ABCDE1234F", "ApplicantAddress", "Civil Lines", "StateId", "1", "DistrictId", "1", "PinCode", "244001",
            "ReservationId", "1", "RegistrationAmt", "1000", "HorizontalCategoryId", "1", "NomineeName", "Ram Verma", "NomineeRelationId", "4",
            "IfscCode", "SBIN0000691", "BankName", "State Bank of India", "AccountHolderName", "Asha Verma", "AccountNo", "1234567890",
            "PaymentType", "Full payment", "PhotoPath", "@photo.png", "PanCardPath", "@pan.png", "ReservationCertificate", "@caste.pdf");
        return Regex.Match(Body, @"Application no\.</th><td>(\d+)").Groups[1].Value;
    }
}
