/*
 * End-to-end tests of the booking report and document view as seen by district and admin officers.
 * Applications are created for today, and the reports are then requested for a
 * yesterday-to-tomorrow window and for a past year, checking which applicant ids appear.
 */
using System.Net;
using Xunit;

namespace ValraVik.Tests;

public class ReportTests
{
    /// <summary>
    /// Dates are formatted as yyyy-MM-dd. The window from yesterday to tomorrow covers every
    /// application created during the test.
    /// </summary>
    static readonly string Yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), Tomorrow = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");

    static async Task<Site> Officer(string user, string password)
    {
        var site = new Site();
        await site.SignIn(user, password);
        // Each officer login is expected to land on the booking report.
        Assert.Equal("/BookingReport/BookingReport", site.Location);
        return site;
    }

    [Fact]
    public async Task DistrictOfficerSeesApplicationsAndTheirDocuments()
    {
        var id = await new Site().Apply();
        var site = await Officer("Moradabad", "MORADABAD_PASSWORD");
        // The trailing comma keeps id 12 from matching inside id 123.
        Assert.Contains("\\\"ApplicantId\\\":" + id + ",", await site.Post("BookingReport/BookingReport", "Fromdate", Yesterday, "Todate", Tomorrow));
        Assert.Contains("FileUpload/" + id + "_Phphoto.png", await site.Get("BookingReport/ViewDocument?ApplicantId=" + id));
        await site.Get("FileUpload/" + id + "_Phphoto.png");
        Assert.Equal(HttpStatusCode.OK, site.Status);
    }

    [Fact]
    public async Task AdminSeesApplicationsOfEveryScheme()
    {
        var moradabad = await new Site().Apply();
        // These arguments choose the second district's scheme, category, BHK and floor.
        var budaun = await new Site().Apply("2", "6", "4", "5", "7");
        var site = await Officer("Admin", "ADMIN_PASSWORD");
        var report = await site.Post("BookingReport/BookingReport", "Fromdate", Yesterday, "Todate", Tomorrow);
        Assert.Contains("\\\"ApplicantId\\\":" + moradabad + ",", report);
        Assert.Contains("\\\"ApplicantId\\\":" + budaun + ",", report);
    }

    [Fact]
    public async Task ReportLeavesOutOtherDatesAndOtherSchemes()
    {
        var budaun = await new Site().Apply("2", "6", "4", "5", "7");
        var site = await Officer("Moradabad", "MORADABAD_PASSWORD");
        Assert.DoesNotContain("\\\"ApplicantId\\\":" + budaun + ",", await site.Post("BookingReport/BookingReport", "Fromdate", Yesterday, "Todate", Tomorrow));
        // An officer asking for another district's application gets an empty list, matching the
        // SchemeId filter in GetDataForBookingDoc.
        Assert.Equal("\"[]\"", await site.Get("BookingReport/ViewDocument?ApplicantId=" + budaun));
        site = await Officer("Budaun", "BUDAUN_PASSWORD");
        Assert.Contains("\\\"ApplicantId\\\":" + budaun + ",", await site.Post("BookingReport/BookingReport", "Fromdate", Yesterday, "Todate", Tomorrow));
        // A date range with no applications gives an empty list.
        Assert.Equal("\"[]\"", await site.Post("BookingReport/BookingReport", "Fromdate", "2000-01-01", "Todate", "2000-12-31"));
    }
}
