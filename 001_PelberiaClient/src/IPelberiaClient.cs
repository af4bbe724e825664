// IPelberiaClient is the newer spelling of ISynergyClient (PelberiaWebClient implements it under
// that name): one contract under two names.
global using IPelberiaClient = Pelberia.Client.ISynergyClient;
