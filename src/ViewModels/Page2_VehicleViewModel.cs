/*
 * View model for the vehicle entry page, built on the same base as the worker page. It supplies
 * eleven headers mapped to List_Vehicle properties and exposes the base rows for the grid. Zoom
 * and row selection are sent through WeakReferenceMessenger with message types of its own, apart
 * from the worker page's.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using ObneRel.Models;

namespace ObneRel.ViewModels
{
    public partial class Page2_VehicleViewModel : EntryPageViewModel<List_Vehicle>
    {
        public Page2_VehicleViewModel() : base(new Dictionary<string, string>
        {
            { "申請種別", nameof(List_Vehicle.Type) },
            { "登録番号", nameof(List_Vehicle.CarNo) },
            { "種別", nameof(List_Vehicle.CarType) },
            { "車名", nameof(List_Vehicle.Maker) },
            { "型式", nameof(List_Vehicle.CarModel) },
            { "初度登録年式", nameof(List_Vehicle.FirstYear) },
            { "形状", nameof(List_Vehicle.CarShape) },
            { "車検証等有効期限", nameof(List_Vehicle.CertificateLimit) },
            { "所有者", nameof(List_Vehicle.Owner) },
            { "使用目的", nameof(List_Vehicle.Purpose) },
            { "使用ゲートコード", nameof(List_Vehicle.Gcode) },
        })
        {
        }

        public ObservableCollection<List_Vehicle> NewVehicleData => Rows;

        protected override void SendZoomChanged(string zoom) =>
            WeakReferenceMessenger.Default.Send(new ZoomChangedMessage2(zoom));

        /// <summary>
        /// This is the 1-based row number taken from the check log, not an index.
        /// </summary>
        protected override void SendSelectRowNoChanged(int rowNumber) =>
            WeakReferenceMessenger.Default.Send(new SelectRowNoChangedMessage2(rowNumber));

        // Message
        public class ZoomChangedMessage2 : ValueChangedMessage<string>
        {
            public ZoomChangedMessage2(string value) : base(value)
            {
            }
        }

        public class SelectRowNoChangedMessage2 : ValueChangedMessage<int>
        {
            public SelectRowNoChangedMessage2(int value) : base(value)
            {
            }
        }
    }
}
