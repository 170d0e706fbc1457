-- The psttable of the PST database, its columns in the order of DiscoveryData's INSERT.
CREATE TABLE psttable (
    prefix INTEGER,
    discovery_mode TEXT,
    source TEXT,
    machine TEXT,
    file_path TEXT,
    title TEXT,
    size_in_k DOUBLE,
    last_access_time DATETIME,
    last_modified_time DATETIME,
    number_of_folders INTEGER,
    number_of_messages INTEGER,
    number_of_attachments INTEGER,
    date_added DATETIME,
    last_seen DATETIME,
    moved INTEGER,
    deleted INTEGER,
    mailbox_name TEXT,
    mailbox_dn TEXT,
    total_message_size DOUBLE,
    processed INTEGER
);
