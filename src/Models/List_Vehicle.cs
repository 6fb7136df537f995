/*
 * Holds one row of the vehicle entry grid as eleven string properties that raise change
 * notifications. Page2_VehicleViewModel maps its column headers to these property names, and every
 * change to a row in its grid reruns the NG-word check.
 */
namespace ObneRel.Models
{
    using CommunityToolkit.Mvvm.ComponentModel;

    /// <summary>
    /// 車両リストModel
    /// </summary>
    public partial class List_Vehicle : ObservableObject
    {
        [ObservableProperty]
        private string _Type;
        [ObservableProperty]
        private string _CarNo;
        [ObservableProperty]
        private string _CarType;
        [ObservableProperty]
        private string _Maker;
        [ObservableProperty]
        private string _CarModel;
        [ObservableProperty]
        private string _FirstYear;
        [ObservableProperty]
        private string _CarShape;
        [ObservableProperty]
        private string _CertificateLimit;
        [ObservableProperty]
        private string _Owner;
        [ObservableProperty]
        private string _Purpose;
        [ObservableProperty]
        private string _Gcode;
    }
}
