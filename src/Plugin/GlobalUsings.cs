// Журнал плагина — Serilog, а не одноимённый интерфейс Splat.
global using ILogger = Serilog.ILogger;
