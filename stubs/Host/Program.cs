// The start example for this machine, standing in for the Android head: it starts the backend
// replacement in-process (unless the setting COBRAPP_URL names another backend), points the
// app at it, starts the app headless and prints what the screen holds and each alert.
using System;
using System.Threading;
using CobranzaApp.Host;

string url = Environment.GetEnvironmentVariable("COBRAPP_URL") ?? await CobranzaApp.Server.Servidor.IniciarAsync();
CobranzaApp.Utilidades.Utilidades.BaseUrlAmbiente = url;
Plataforma.Iniciar();
var app = Plataforma.IniciarApp();
string pantalla = null;
Plataforma.Ejecutar(() => pantalla = Plataforma.Pantalla(Plataforma.PaginaActual(app)));
Console.WriteLine(pantalla);
