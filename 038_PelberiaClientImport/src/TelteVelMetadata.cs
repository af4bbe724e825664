namespace Pelberia.Client.Import
{
}
