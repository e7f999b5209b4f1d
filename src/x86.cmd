@echo off
copy /y "%~dp0MSCOMM32.OCX" "%SystemRoot%\System32\MSCOMM32.OCX" || exit /b 1
"%SystemRoot%\System32\regsvr32.exe" /s "%SystemRoot%\System32\MSCOMM32.OCX"
