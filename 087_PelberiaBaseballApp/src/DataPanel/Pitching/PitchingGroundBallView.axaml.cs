namespace Pelberia.Baseball.App.DataPanel.Pitching;
