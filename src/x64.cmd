@echo off
copy /y "%~dp0MSCOMM32.OCX" "%SystemRoot%\SysWOW64\MSCOMM32.OCX" || exit /b 1
"%SystemRoot%\SysWOW64\regsvr32.exe" /s "%SystemRoot%\SysWOW64\MSCOMM32.OCX"
