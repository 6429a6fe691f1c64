IDH_TOOL = tool.htm
