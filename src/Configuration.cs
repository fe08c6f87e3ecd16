/*
 * Holds constant strings: a validation key name, two book codes and a QR code value that count as
 * valid, plus a set of web links for the publisher, studio, shop, social pages and book page.
 */
namespace CALBEVIO
{
	public static class Configuration
	{
		public const string ValidateKey = "ISBN_Validated";
		public const string ValidISBN13_A = "9780241385609";
		public const string ValidISBN13_B = "9781465485489";
		public const string ValidQRCode = "http://onelink.to/6pgrjy";

		public const string DKUrl = "https://www.publisher.example";
		public const string e49Url = "http://www.studio.example";
		public const string DKOurShopUrl = "https://www.publisher.example/uk/search/help%20your%20kids%20with/";
		public const string DKFacebookUrl = "https://www.facebook.com/examplepublisher/";
		public const string DKTwitterUrl = "https://twitter.com/ExamplePublisher";
		public const string DKInstagramUrl = "https://www.instagram.com/examplepublisher/";
		public const string DKYouTubeUrl = "https://www.youtube.com/user/ExamplePublisher";
		public const string DKPinterestUrl = "https://www.pinterest.co.uk/examplepublisher/";
		public const string GetBookUrl = "https://www.publisher.example/uk/book/9780241385609-help-your-kids-with-music/";

	}
}
