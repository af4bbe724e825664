using System.ComponentModel;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
    /// <summary>
    /// Shot totals of a court zone: attempts (FGA), makes (FGM), percentage (FGP) and shot count.
    /// A zone made from a count and a percentage alone (the legend's sample zones) has no shots list.
    /// </summary>
    public class HeatMapZoneBase : INotifyPropertyChanged
    {
        private double _fgp;

        public HeatMapZoneBase()
        {
        }

        public HeatMapZoneBase(int shotsCount, double fgp)
        {
            ShotsCount = shotsCount;
            _fgp = fgp;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int FGA { get; protected set; }

        public int FGM { get; protected set; }

        public virtual double FGP
        {
            get => _fgp;
            protected set => _fgp = value;
        }

        public int ShotsCount { get; protected set; }

        public virtual bool HasShots => ShotsCount > 0;

        public virtual int AllShotsCount => ShotsCount;

        /// <summary>Makes against attempts, e.g. "7/9".</summary>
        public string MadeVsCountDescription => $"{FGM}/{FGA}";

        protected void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
