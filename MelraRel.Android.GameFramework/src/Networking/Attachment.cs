/*
 * Bundles a name, a file name and raw file bytes into one object; the constructor stores the three
 * values as given, with no null or length checks.
 */
namespace MelraRel.Android.GameFramework.Networking
{
    public class Attachment {
        public Attachment(string name, string fileName, byte[] fileData) {
            this.Name = name;
            this.FileName = fileName;
            this.FileData = fileData;
        }
        public string Name {
            get;
            set;
        }
        public string FileName {
            get;
            set;
        }
        public byte[] FileData {
            get;
            set;
        }
    }
}
