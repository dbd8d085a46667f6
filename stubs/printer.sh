#!/usr/bin/env bash
# Stand-in for a printer: a PDF printer from Debian's cups and printer-driver-cups-pdf. Starts
# cupsd where it is not running, adds the queue PDF as the default printer (once), and prints the
# folder where printed pages land as PDF files.
set -eu
pgrep -x cupsd >/dev/null || cupsd
for i in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
if ! lpstat -p PDF >/dev/null 2>&1; then
	lpadmin -p PDF -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd -E
	lpadmin -d PDF
fi
out=$(sed -n 's/^Out *//p' /etc/cups/cups-pdf.conf)
echo "${out//'${HOME}'/$HOME}"
