IDH_START = start.htm
IDH_KONTEN = konten.htm
