namespace Pelberia.Client.Import.TelteVel;
