/*
 * Classifies a download location string into exactly one mode: blank means delivery, text
 * containing "aws:" means S3, and anything else means VE. Plain strings convert implicitly.
 */
namespace Pelberia.VideoExpress.Model.Models {
    using Extensions;

    public class DownloadServer {
        public DownloadServer(string location = null) { this.Location = location; }

        public string Location { get; set; }

        public bool UseDelivery => this.Location.IsNullOrWhiteSpace();

        public bool UseS3 => this.Location?.Contains("aws:") == true;

        public bool UseVE => !this.UseDelivery && !this.UseS3;

        public override string ToString() => this.Location;

        public static implicit operator DownloadServer(string location) => new DownloadServer(location);
    }
}
